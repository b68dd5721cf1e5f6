/*
 * Maps command ids of the general ledger entity service to agent pipelines, building a new graph
 * of data, validation and service-calling agents each time one is requested. GetAgent switches on
 * the id and either wires a pipeline inline or reads one of the static properties below, which
 * lean on four builder helpers for conditional service calls. Many pipelines route back into this
 * same factory by naming another command of GL_Entity_Commands, so case labels and the command
 * strings inside properties must stay in step. The class holds no fields; data moves between steps
 * only through named data sets and tables, mostly GLData.
 */
using System;
using System.Data;
using Sage.AOF;
using Sage.Business.Shared;
using Sage.Business.CRE.SetupCentral;
using Sage.Data.AOF;
using Sage.CRE.GeneralLedger.Public;
using Sage.Business.AOF;
using Sage.CRE.JobCost.Public;

namespace Sage.Business.CRE.GeneralLedger 
{
	/// <summary>
	/// Contains a list of all possible agents that can be returned by a request to service named GL_Entity_Commands
	/// </summary>
	public class EntityAgentFactory : IAgentFactory
	{
		
		/// <summary>
		/// Creates or returns an IAgent for with the specified agentId
		/// You do not need to and should not implement the singleton pattern in here.
		/// This is taken care of for you.
		/// </summary>
		/// <param name="agentId">The id of the agent to return</param>
		/// <returns>The agent for the given id request</returns>
		public IAgent GetAgent(string agentId)
		{
			// Stays null when no case matches. An unknown id, an id with different casing, or a
			// null agentId therefore yields a null agent and no exception, because a C# switch on
			// a null string matches no case label and falls through to the return at the end.
			IAgent vRetval = null;
			
			// Matching is exact and case-sensitive. Every branch creates new agent objects, and
			// each property getter it reads builds a fresh graph as well, so no agent instance is
			// reused between two calls of GetAgent. Most branches assign vRetval and break; the
			// two fiscal control branches return directly, which gives the same result.
			switch ( agentId )
			{
				// Reading one of these properties runs its getter at this point, so the pipeline
				// is built now and not cached by this class.
				case "GetAccountingPeriods":
					vRetval = GetAccountingPeriodAgent;
					break;
                case "UpdateAccountingPeriods":
                    vRetval = UpdateAccountingPeriodsAgent;
                    break;
				case "GetIntercompanyAccounts":
					vRetval = GetIntercompanyAccountsAgent;
					break;
				case "UpdateIntercompanyAccounts":
					vRetval = UpdateIntercompanyAccountsAgent;
					break;
				// Companies and divisions resolve to a bare conditional agent that picks between
				// the _FromGLM and _FromConfig cases further down. Base accounts wrap that same
				// choice in a composite so a checkbox step can follow it.
				case "GetGLCompanies":
					vRetval = GetCompaniesAgent;
					break;
				case "UpdateGLCompanies":
					vRetval = UpdateCompaniesAgent;
					break;
				case "GetGLDivisions":
					vRetval = GetDivisionsAgent;
					break;
				case "UpdateGLDivisions":
					vRetval = UpdateDivisionsAgent;
					break;
				case "GetGLBaseAccounts":
					vRetval = GetBaseAccountsAgent;
					break;
				case "UpdateGLBaseAccounts":
					vRetval = UpdateBaseAccountsAgent;
					break;
				case "GetAccounts":
					vRetval = GetAccountsAgent;
					break;
				// Assembled as three stages in this order: a non-query command, the fiscal
				// controls header setup, then the account format setup. Both setup stages read
				// from and write back to the GLM entities, so they are placed after the command
				// that the inline comment says creates the file.
				case "CreateGLM":
					CompositeAgent vCompAgent = new CompositeAgent();

					// Run the command which creates the GLM file
                    ExecuteNonQueryCommandAgent vGLMAgent = new ExecuteNonQueryCommandAgent();
                    // CRE_GL_DbCommands is the command group for almost every GL data agent in
                    // this class. The field code section length lookup and the Sections read in
                    // InitializeAccountFormatHeader use CRE_System_Commands instead.
                    vGLMAgent.CommandGroup = "CRE_GL_DbCommands";
                    vGLMAgent.Command = "CreateGLM";
					vCompAgent.AddAgent( vGLMAgent );

					// Initialize the Fiscal Controls Header
					vCompAgent.AddAgent( InitializeFiscalControlsHeader );

					// Initialize the Account Format Header
					vCompAgent.AddAgent( InitializeAccountFormatHeader );

					vRetval = vCompAgent;
					break;
				// These two return at once instead of assigning vRetval; the outcome equals
				// assigning and breaking. The same properties are also reused inside
				// InitializeFiscalControlsHeader, so changing either one also changes what
				// CreateGLM does.
				case "GetFiscalControls":
					return GetFiscalControlsAgent;
				case "UpdateFiscalControls":
					return UpdateFiscalControlsAgent;
				// GetGLDefaultAccounts is also called by name from GetDefaultGLAccountsAgent, and
				// UpdateDefaultAccounts from PersistDefaultGLAccountsAgent. Renaming either case
				// label without changing those strings would leave the prefill pipeline calling
				// ids that return null.
				case "GetGLDefaultAccounts":
					vRetval = GetGLDefaultAccountsAgent;
					break;
				case "UpdateDefaultAccounts":
					vRetval = UpdateGLDefaultAccountsAgent;
					break;
				// Journals follow the read pattern used for GLM entities throughout this class: a
				// data agent loads rows into a named table inside GLData, then an event validator
				// is pointed at that same data set and table together with the GLM source table
				// GLM_MASTER_JOURNAL.
				case "GetJournals":
					CompositeAgent vJournalGetAgent = new CompositeAgent();
					GetDataAgent vGetJournalDataAgent = new GetDataAgent(); 
					vGetJournalDataAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetJournalDataAgent.Command = "AllJournals";
					// ParentDataSetName places the resulting table inside GLData; the validator
					// below finds it by the same data set name and the same JournalsTableName
					// constant.
					vGetJournalDataAgent.ParentDataSetName = "GLData";
					vGetJournalDataAgent.ResultingTableName = GLServiceConstants.JournalsTableName;
					vJournalGetAgent.AddAgent( vGetJournalDataAgent );
					
					// Call a meta data agent to synchronize the data with the .GLM table
					MetaDataTableEventValidatorAgent vSynchronizeJournalAgent = new MetaDataTableEventValidatorAgent();
					vSynchronizeJournalAgent.DataTableName = GLServiceConstants.JournalsTableName;
					vSynchronizeJournalAgent.DataSetName = "GLData";
					vSynchronizeJournalAgent.SourceTableName = "GLM_MASTER_JOURNAL";
					vJournalGetAgent.AddAgent( vSynchronizeJournalAgent );

					vRetval = vJournalGetAgent;
					break;
				// The write side reverses the order used for reading: the validator on
				// GLM_MASTER_JOURNAL is added before the update agent. The update reuses the
				// AllJournals command from the read and targets the same GLData table.
				case "UpdateJournals":
					CompositeAgent vJournalUpdateAgent = new CompositeAgent();
					
					// Check for concurrency errors
					MetaDataTableValidatorAgent vJournalMetaAgent = new MetaDataTableValidatorAgent();
					vJournalMetaAgent.DataTableName = GLServiceConstants.JournalsTableName;
					vJournalMetaAgent.DataSetName = "GLData";
					vJournalMetaAgent.SourceTableName = "GLM_MASTER_JOURNAL";
					vJournalUpdateAgent.AddAgent( vJournalMetaAgent );

					UpdateFromDataTableAgent vUpdateJournalDataAgent = new UpdateFromDataTableAgent(); 
					vUpdateJournalDataAgent.CommandGroup = "CRE_GL_DbCommands";
					vUpdateJournalDataAgent.Command = "AllJournals";
					vUpdateJournalDataAgent.DataSetName = "GLData";
					vUpdateJournalDataAgent.DataTableName = GLServiceConstants.JournalsTableName;
					vJournalUpdateAgent.AddAgent( vUpdateJournalDataAgent );

					vRetval = vJournalUpdateAgent;
					break;
				// Three service round trips back into this factory, added in this order: fetch,
				// prefill, persist. Mind the near-identical names: the property
				// UpdateDefaultGLAccountsAgent does the prefill step, while
				// UpdateGLDefaultAccountsAgent, reached through the UpdateDefaultAccounts id, does
				// the storage write.
				case "PrefillGLAccountsFromConfiguration":
					CompositeAgent vCompositeAgent = new CompositeAgent();
					
					// Get the default accounts from the configuration
					vCompositeAgent.AddAgent( GetDefaultGLAccountsAgent );
                    
					// Prefill the accounts in the header table (yes, from within itself)
					vCompositeAgent.AddAgent( UpdateDefaultGLAccountsAgent );
                    
					// Update the configuration with the prefilled information
					vCompositeAgent.AddAgent( PersistDefaultGLAccountsAgent );

					vRetval = vCompositeAgent;
					break;
				// Configured to ask DataFolderConfigurationService whether the master GLM file
				// exists and, when its FileExists result equals the string "true", to call
				// DoCloseAllPriorPeriods on this service. No OnFailure command is set, unlike
				// GLMConditionalAgentBuilder, so no alternative command is configured for this id.
				case "CloseAllPriorPeriods":
					ConditionalServiceCallerAgent vDoCloseAllPriorPeriodsConditionalAgent = new ConditionalServiceCallerAgent();
					vDoCloseAllPriorPeriodsConditionalAgent.Service = "DataFolderConfigurationService";
					vDoCloseAllPriorPeriodsConditionalAgent.Command = "FileExists";
					// The same @filename master and @extension GLM pair appears in
					// GLMConditionalAgentBuilder and in the 13-period summary, so all three checks
					// name the file in the same way.
					vDoCloseAllPriorPeriodsConditionalAgent.InputParams.Add( "@filename", "master" );
					vDoCloseAllPriorPeriodsConditionalAgent.InputParams.Add( "@extension", "GLM" );
					vDoCloseAllPriorPeriodsConditionalAgent.ConditionalReturnParamName = "FileExists";
					vDoCloseAllPriorPeriodsConditionalAgent.ConditionSuccessValue = "true";
					vDoCloseAllPriorPeriodsConditionalAgent.OnSuccess.Service = "GL_Entity_Commands";
					vDoCloseAllPriorPeriodsConditionalAgent.OnSuccess.Command = "DoCloseAllPriorPeriods";

					vRetval = vDoCloseAllPriorPeriodsConditionalAgent;

					break;

				// Closes prior periods in two tiers: one non-query for the prefix A entities, then
				// a read, change and write cycle over the prefix AB entities, held in GLData under
				// the table name GLDivisions. The division loaders use that same table name in
				// GLData.
				case "DoCloseAllPriorPeriods":
					CompositeAgent vCloseAllPriorPeriodsAgent = new CompositeAgent();

					ExecuteNonQueryCommandAgent vClosePriorFiscalEntityPeriodsCommand = new ExecuteNonQueryCommandAgent();
					vClosePriorFiscalEntityPeriodsCommand.Command = "ClosePrefixAFiscalEntityPriorPeriods";
					vClosePriorFiscalEntityPeriodsCommand.CommandGroup = "CRE_GL_DbCommands";
					// Each step in this composite gets its own InstanceName, all starting with
					// CloseAllPriorPeriods_, so the steps carry distinct names even where two of
					// them share a command.
					vClosePriorFiscalEntityPeriodsCommand.InstanceName = "CloseAllPriorPeriods_ClosePrefixAFiscalEntities";
					vCloseAllPriorPeriodsAgent.AddAgent( vClosePriorFiscalEntityPeriodsCommand );

					// Get prefix AB sub entities' current prior period info
					GetDataAgent vGetPriorPeriodInfoCommand = new GetDataAgent();
					vGetPriorPeriodInfoCommand.InstanceName = "CloseAllPriorPeriods_GetPrefixABFiscalEntityPeriodInfo";
					vGetPriorPeriodInfoCommand.CommandGroup = "CRE_GL_DbCommands";
					vGetPriorPeriodInfoCommand.Command = "PrefixABFiscalEntityPeriodInfo";
					vGetPriorPeriodInfoCommand.ParentDataSetName = "GLData";
					vGetPriorPeriodInfoCommand.ResultingTableName = "GLDivisions";
 
					vCloseAllPriorPeriodsAgent.AddAgent( vGetPriorPeriodInfoCommand );

					// Close prior periods for all prefix AB sub entities
					CloseAllPriorPeriodsForPrefixABFiscalEntitiesAgent vCloseAllSubEntityPriorPeriodsAgent = new CloseAllPriorPeriodsForPrefixABFiscalEntitiesAgent();
					vCloseAllPriorPeriodsAgent.AddAgent( vCloseAllSubEntityPriorPeriodsAgent );
					
					// Save updated sub entities prior period info
					UpdateFromDataTableAgent vUpdatePriorPeriodInfoAgent = new UpdateFromDataTableAgent();
					vUpdatePriorPeriodInfoAgent.InstanceName = "CloseAllPriorPeriods_UpdatePrefixABFiscalEntityPeriodInfo";
					// Copying the data set and table names from the read agent keeps the read and
					// the write on one table, GLData and GLDivisions, and a later rename of the
					// read target carries over to the write. Both also use the command
					// PrefixABFiscalEntityPeriodInfo.
					vUpdatePriorPeriodInfoAgent.DataSetName = vGetPriorPeriodInfoCommand.ParentDataSetName;
					vUpdatePriorPeriodInfoAgent.DataTableName = vGetPriorPeriodInfoCommand.ResultingTableName;
					vUpdatePriorPeriodInfoAgent.CommandGroup = "CRE_GL_DbCommands";
					vUpdatePriorPeriodInfoAgent.Command = "PrefixABFiscalEntityPeriodInfo";

					vCloseAllPriorPeriodsAgent.AddAgent( vUpdatePriorPeriodInfoAgent );

					vRetval = vCloseAllPriorPeriodsAgent;
					break;

				// Scalar agents publish a single value under ResultingObjectName instead of
				// filling a table; callers look it up by that name, here PrefixSectionCount.
				case "GetPrefixSectionCount":
					GetScalarDataAgent vCountSectionLengthAgent = new GetScalarDataAgent();
					vCountSectionLengthAgent.ResultingObjectName = "PrefixSectionCount";
					vCountSectionLengthAgent.CommandGroup = "CRE_GL_DbCommands";
					vCountSectionLengthAgent.Command = "GetPrefixSectionCount";

					vRetval = vCountSectionLengthAgent;
					break;

				// Three ids share one body and pass agentId itself as the database command, so
				// each of these ids must also exist as a command in CRE_GL_DbCommands. For
				// example, GetPrefixAB runs the command GetPrefixAB. All three fill the same
				// PrefixTableName table and set no parent data set.
				case "GetPrefixA":
				case "GetPrefixAB":
				case "GetPrefixABC":
					GetDataAgent vGetPrefixAgent = new GetDataAgent();
					vGetPrefixAgent.ResultingTableName = GLServiceConstants.PrefixTableName;
					vGetPrefixAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetPrefixAgent.Command = agentId;

					vRetval = vGetPrefixAgent;

					break;
				// Runs the same AllBaseAccounts command as GetGLBaseAccounts_FromGLM, but into
				// BaseAccountsTableName with no parent data set and with none of the validator,
				// row management or uniqueness steps.
				case "GetProviderBaseAccounts":
					GetDataAgent vGetProviderBaseAccountsAgent = new GetDataAgent();
					vGetProviderBaseAccountsAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetProviderBaseAccountsAgent.Command = "AllBaseAccounts";
					vGetProviderBaseAccountsAgent.ResultingTableName = GLServiceConstants.BaseAccountsTableName;

					vRetval = vGetProviderBaseAccountsAgent;
					break;
				// As with the prefix reads, the command is agentId, so GetPrefixACount also names
				// a database command.
				case "GetPrefixACount":
					GetScalarDataAgent vCountPrefixAAgent = new GetScalarDataAgent();
					vCountPrefixAAgent.CommandGroup = "CRE_GL_DbCommands";
					vCountPrefixAAgent.Command = agentId;
					vCountPrefixAAgent.ResultingObjectName = "PrefixACount";

					vRetval = vCountPrefixAAgent;
					break;
				// Also uses agentId as the command. It publishes under BaseAccountsCount, the same
				// name the per-id count below uses, so a caller reads that one name for either.
				case "GetBaseAccountsCount":
					GetScalarDataAgent vCountBaseAccountsAgent = new GetScalarDataAgent();
					vCountBaseAccountsAgent.CommandGroup = "CRE_GL_DbCommands";
					vCountBaseAccountsAgent.Command = agentId;
					vCountBaseAccountsAgent.ResultingObjectName = "BaseAccountsCount";

					vRetval = vCountBaseAccountsAgent;
					break;
				// The three per-id count ids are called by name from the uniqueness validators in
				// the _FromGLM loaders. Each ResultingObjectName here must equal the matching
				// validator's ReturnParamName: BaseAccountsCount, DivisionsCount and
				// CompaniesCount.
				case "GLBaseAccountsCountForBaseAccountId":
					GetScalarDataAgent vBaseAccountsCountForBaseAccountIdAgent = new GetScalarDataAgent();
					vBaseAccountsCountForBaseAccountIdAgent.CommandGroup = "CRE_GL_DbCommands";
					vBaseAccountsCountForBaseAccountIdAgent.Command = "GetBaseAccountsCountForBaseAccountId";
					vBaseAccountsCountForBaseAccountIdAgent.ResultingObjectName = "BaseAccountsCount";

					vRetval = vBaseAccountsCountForBaseAccountIdAgent;
					break;
				case "GLDivisionsCountForDivisionId":
					GetScalarDataAgent vCountDivisionsCountAgent = new GetScalarDataAgent();
					vCountDivisionsCountAgent.CommandGroup = "CRE_GL_DbCommands";
					vCountDivisionsCountAgent.Command = "GetDivisionsCountForDivisionId";
					vCountDivisionsCountAgent.ResultingObjectName = "DivisionsCount";

					vRetval = vCountDivisionsCountAgent;
					break;
				case "GLCompaniesCountForCompanyId":
					GetScalarDataAgent vCountCompaniesCountAgent = new GetScalarDataAgent();
					vCountCompaniesCountAgent.CommandGroup = "CRE_GL_DbCommands";
					vCountCompaniesCountAgent.Command = "GetCompaniesCountForCompanyId";
					vCountCompaniesCountAgent.ResultingObjectName = "CompaniesCount";

					vRetval = vCountCompaniesCountAgent;
					break;
				// The prefix A and prefix B conflict counts run different commands but publish
				// under one name, GLIntercompanyConflictCount, so a caller reads the same name for
				// either prefix level.
				case "GLPrefixAIntercompanyConflictCount":
					GetScalarDataAgent vCountPrefixAIntercompanyConflictAgent = new GetScalarDataAgent();
					vCountPrefixAIntercompanyConflictAgent.CommandGroup = "CRE_GL_DbCommands";
					vCountPrefixAIntercompanyConflictAgent.Command = "PrefixAIntercompanyConflicts";
					vCountPrefixAIntercompanyConflictAgent.ResultingObjectName = "GLIntercompanyConflictCount";

					vRetval = vCountPrefixAIntercompanyConflictAgent;
					break;
				case "GLPrefixBIntercompanyConflictCount":
					GetScalarDataAgent vCountPrefixBIntercompanyConflictAgent = new GetScalarDataAgent();
					vCountPrefixBIntercompanyConflictAgent.CommandGroup = "CRE_GL_DbCommands";
					vCountPrefixBIntercompanyConflictAgent.Command = "PrefixBIntercompanyConflicts";
					vCountPrefixBIntercompanyConflictAgent.ResultingObjectName = "GLIntercompanyConflictCount";

					vRetval = vCountPrefixBIntercompanyConflictAgent;
					break;
				// The two intercompany updates are bare non-query commands with no validator step
				// in front, unlike the entity update pipelines further down.
				case "GLPrefixAIntercompanyUpdate":
					ExecuteNonQueryCommandAgent vGLPrefixAIntercompanyUpdateAgent = new ExecuteNonQueryCommandAgent();
					vGLPrefixAIntercompanyUpdateAgent.CommandGroup = "CRE_GL_DbCommands";
					vGLPrefixAIntercompanyUpdateAgent.Command = "UpdatePrefixAIntercompany";

					vRetval = vGLPrefixAIntercompanyUpdateAgent;
					break;
				case "GLPrefixBIntercompanyUpdate":
					ExecuteNonQueryCommandAgent vGLPrefixBIntercompanyUpdateAgent = new ExecuteNonQueryCommandAgent();
					vGLPrefixBIntercompanyUpdateAgent.CommandGroup = "CRE_GL_DbCommands";
					vGLPrefixBIntercompanyUpdateAgent.Command = "UpdatePrefixBIntercompany";

					vRetval = vGLPrefixBIntercompanyUpdateAgent;
					break;
				// Draws on CRE_System_Commands rather than the GL command group, so it reads
				// shared field code data, not a GL table.
				case "GetFieldCodeSectionLength":
					GetScalarDataAgent vGetGLMSectionLengthAgentForCommon = new GetScalarDataAgent();
					vGetGLMSectionLengthAgentForCommon.CommandGroup = "CRE_System_Commands";
					vGetGLMSectionLengthAgentForCommon.Command = "GetFieldCodeSectionLength"; // Return the section length for a field code
					vGetGLMSectionLengthAgentForCommon.ResultingObjectName = "FieldCodeSectionLength";
					vRetval = vGetGLMSectionLengthAgentForCommon;
					break;
				// Built as two steps: a conditional call that, when the master GLM file exists,
				// runs GLUses13PeriodAccounting_FromGLM and takes back its four counts, then a
				// GLUse13PeriodAccountingAgent. That agent gets no settings here, so the four
				// count names are the only thing this code hands it.
				case "GLUses13PeriodAccounting_Summarized":
					CompositeAgent vGLUses13PeriodAccounting_SummarizedAgent = new CompositeAgent();

					ConditionalServiceCallerAgent vCheckForGLMAgent = new ConditionalServiceCallerAgent();
					vCheckForGLMAgent.Service = "DataFolderConfigurationService";
					vCheckForGLMAgent.Command = "FileExists";
					vCheckForGLMAgent.InputParams.Add( "@filename", "master" );
					vCheckForGLMAgent.InputParams.Add( "@extension", "GLM" );
					vCheckForGLMAgent.ConditionalReturnParamName = "FileExists";
					vCheckForGLMAgent.ConditionSuccessValue = "true";
					vCheckForGLMAgent.OnSuccess.Service = "GL_Entity_Commands";
					vCheckForGLMAgent.OnSuccess.Command = "GLUses13PeriodAccounting_FromGLM";
					// These four return names must equal the ResultingObjectName values set in the
					// _FromGLM case, for example Control_U13PA from GetControlU13PACount; a
					// mismatch in any one name means that count is not returned.
					vCheckForGLMAgent.OnSuccess.ReturnParams.Add( "Control_U13PA" );
                    vCheckForGLMAgent.OnSuccess.ReturnParams.Add( "PrefixA_U13PA" );
                    vCheckForGLMAgent.OnSuccess.ReturnParams.Add( "PrefixAB_U13PA" );
                    vCheckForGLMAgent.OnSuccess.ReturnParams.Add( "PrefixABC_U13PA" );
					vGLUses13PeriodAccounting_SummarizedAgent.AddAgent( vCheckForGLMAgent );

					vGLUses13PeriodAccounting_SummarizedAgent.AddAgent( new GLUse13PeriodAccountingAgent() );

					vRetval = vGLUses13PeriodAccounting_SummarizedAgent;
					break;
				// One variable is reused for four scalar agents, but each block assigns a fresh
				// GetScalarDataAgent before setting it, so the agents already added keep their own
				// command and result name. Dropping one of the new statements would make the
				// following settings change an agent that is already in the composite.
				case "GLUses13PeriodAccounting_FromGLM":
					CompositeAgent vGetGL13PeriodAccountingCountAgentFromGLM = new CompositeAgent();

					GetScalarDataAgent vGetControlU13PACountAgent = new GetScalarDataAgent();
					vGetControlU13PACountAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetControlU13PACountAgent.Command = "GetControlU13PACount";
					vGetControlU13PACountAgent.ResultingObjectName = "Control_U13PA";
					vGetGL13PeriodAccountingCountAgentFromGLM.AddAgent( vGetControlU13PACountAgent );

					vGetControlU13PACountAgent = new GetScalarDataAgent();
					vGetControlU13PACountAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetControlU13PACountAgent.Command = "GetPrefixAU13PACount";
					vGetControlU13PACountAgent.ResultingObjectName = "PrefixA_U13PA";
					vGetGL13PeriodAccountingCountAgentFromGLM.AddAgent( vGetControlU13PACountAgent );


					vGetControlU13PACountAgent = new GetScalarDataAgent();
					vGetControlU13PACountAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetControlU13PACountAgent.Command = "GetPrefixABU13PACount";
					vGetControlU13PACountAgent.ResultingObjectName = "PrefixAB_U13PA";
					vGetGL13PeriodAccountingCountAgentFromGLM.AddAgent( vGetControlU13PACountAgent );

					vGetControlU13PACountAgent = new GetScalarDataAgent();
					vGetControlU13PACountAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetControlU13PACountAgent.Command = "GetPrefixABCU13PACount";
					vGetControlU13PACountAgent.ResultingObjectName = "PrefixABC_U13PA";
					vGetGL13PeriodAccountingCountAgentFromGLM.AddAgent( vGetControlU13PACountAgent );

					vRetval = vGetGL13PeriodAccountingCountAgentFromGLM;
					break;

				// This case and the next three are the two branch pairs that
				// GLMConditionalAgentBuilder picks between for default accounts: _FromGLM and
				// _InGLM when the master GLM check succeeds, _FromConfig and _InConfig otherwise.
				case "GetGLDefaultAccounts_FromGLM":
					// Gather the default accounts from the GLM file
					GetDataAgent vGetDefaultAccountsAgent = new GetDataAgent();
					vGetDefaultAccountsAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetDefaultAccountsAgent.Command = "DefaultGLAccounts";
					vGetDefaultAccountsAgent.ParentDataSetName = "GLData";
					vGetDefaultAccountsAgent.ResultingTableName = "GLDefaultAccounts";
					vRetval = vGetDefaultAccountsAgent;
					break;

				// Loads only the SPSACCT and REACCT columns of GLM_MASTER_FISCAL_CONTROLS into
				// GLData and GLDefaultAccounts. Unlike the company, division and base account
				// loaders, this one leaves ConfigType unset. REACCT is also the column that
				// GLAccountMap maps GLRetainedEarnings to.
				case "GetGLDefaultAccounts_FromConfig":
					// Grabs default accounts from the config file
					CustomFileConfigLoaderAgent vCreateEmptyGLDefaultAccountsTableAgent = new CustomFileConfigLoaderAgent();
					vCreateEmptyGLDefaultAccountsTableAgent.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
					vCreateEmptyGLDefaultAccountsTableAgent.Columns.AddRange( new String[] { "SPSACCT", "REACCT" } );
					vCreateEmptyGLDefaultAccountsTableAgent.DataSetName = "GLData";
					vCreateEmptyGLDefaultAccountsTableAgent.DataTableName = "GLDefaultAccounts";
					vCreateEmptyGLDefaultAccountsTableAgent.FileAbbreviation = "GLM";
					// UpdateID GLDefaultAccounts equals the one in
					// UpdateGLDefaultAccounts_InConfig; every loader and updater pair in this
					// switch shares one UpdateID value.
					vCreateEmptyGLDefaultAccountsTableAgent.UpdateID = "GLDefaultAccounts";
					vCreateEmptyGLDefaultAccountsTableAgent.DomainServiceDataSetName = "GLData";
					vCreateEmptyGLDefaultAccountsTableAgent.DomainServiceDataTableName = "GLDefaultAccounts";
					vRetval = vCreateEmptyGLDefaultAccountsTableAgent;
					break;

				case "UpdateGLDefaultAccounts_InGLM":
					// Update the default accounts in the GLM file
					UpdateFromDataTableAgent vUpdateDefaultAccountsAgent = new UpdateFromDataTableAgent();
					vUpdateDefaultAccountsAgent.CommandGroup = "CRE_GL_DbCommands";
					vUpdateDefaultAccountsAgent.Command = "DefaultGLAccounts";
					vUpdateDefaultAccountsAgent.DataSetName = "GLData";
					vUpdateDefaultAccountsAgent.DataTableName = "GLDefaultAccounts";
					vRetval = vUpdateDefaultAccountsAgent;
					break;

				// The config updater is given this factory's own GLM get and update ids as
				// GetCommand and UpdateCommand, so those two case labels cannot be renamed without
				// changing these strings. Its domain service data set and table point back to
				// GLData and GLDefaultAccounts.
				case "UpdateGLDefaultAccounts_InConfig":
					// Updates default accounts in the config file
					CustomFileConfigUpdaterAgent vUpdateGLDefaultAccountsConfigAgent = new CustomFileConfigUpdaterAgent();
					vUpdateGLDefaultAccountsConfigAgent.DataSetName = "GLData";
					vUpdateGLDefaultAccountsConfigAgent.DataTableName = "GLDefaultAccounts";
					vUpdateGLDefaultAccountsConfigAgent.FileAbbreviation = "GLM";
					vUpdateGLDefaultAccountsConfigAgent.UpdateID = "GLDefaultAccounts";
					vUpdateGLDefaultAccountsConfigAgent.DomainServiceName = "GL_Entity_Commands";
					vUpdateGLDefaultAccountsConfigAgent.GetCommand = "GetGLDefaultAccounts_FromGLM";
					vUpdateGLDefaultAccountsConfigAgent.UpdateCommand = "UpdateGLDefaultAccounts_InGLM";
					vUpdateGLDefaultAccountsConfigAgent.DomainServiceDataSetName = "GLData";
					vUpdateGLDefaultAccountsConfigAgent.DomainServiceDataTableName = "GLDefaultAccounts";
					vRetval = vUpdateGLDefaultAccountsConfigAgent;
					break;

				// Company read pipeline, in the order added: load AllCompanies into GLData and
				// GLCompanies, attach the event validator for GLM_MASTER_ACCOUNT_PREFIX_A, add row
				// management, then check id uniqueness. Each step names the same data set and
				// table, so renaming GLCompanies means changing every step here and in the update
				// cases.
				case "GetGLCompanies_FromGLM":
					CompositeAgent vGetGLCompaniesAgent = new CompositeAgent();
					GetDataAgent vGetCompanies = new GetDataAgent();
					vGetCompanies.CommandGroup = "CRE_GL_DbCommands";
					vGetCompanies.Command = "AllCompanies";
					vGetCompanies.ParentDataSetName = "GLData";
					vGetCompanies.ResultingTableName = "GLCompanies";
					vGetGLCompaniesAgent.AddAgent( vGetCompanies );

					MetaDataTableEventValidatorAgent vCompanySyncAgent = new MetaDataTableEventValidatorAgent();
					vCompanySyncAgent.DataSetName = "GLData";
					vCompanySyncAgent.DataTableName = "GLCompanies";
					vCompanySyncAgent.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
					vGetGLCompaniesAgent.AddAgent( vCompanySyncAgent );

					RowManagementAgent vCompanyRowMgtRetrievalAgent = new RowManagementAgent();
					vCompanyRowMgtRetrievalAgent.DataSet = "GLData";
					vCompanyRowMgtRetrievalAgent.TableName = "GLCompanies";
					vCompanyRowMgtRetrievalAgent.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
					vCompanyRowMgtRetrievalAgent.InstanceName = "CompaniesRowManagementAgent";
					// AdjustRowStateToDetached is the deletion mode given to every
					// RowManagementAgent in this class. The InstanceName
					// CompaniesRowManagementAgent is the same in the GLM and config pipelines.
					vCompanyRowMgtRetrievalAgent.ManageRowDeletion = RowManagementAgent.RowDeletionManagement.AdjustRowStateToDetached;
					vGetGLCompaniesAgent.AddAgent( vCompanyRowMgtRetrievalAgent );

					// The GLM variant checks uniqueness with a service round trip: the PAPRFX
					// column is mapped to the @companyId parameter of
					// GLCompaniesCountForCompanyId, and the answer is read from CompaniesCount,
					// the name that case publishes.
					UniqueIDValidationAgent vCompaniesValidationAgent = new UniqueIDValidationAgent();
					vCompaniesValidationAgent.DataSetName = "GLData";
					vCompaniesValidationAgent.DataTableName = "GLCompanies";
					vCompaniesValidationAgent.Service = "GL_Entity_Commands";
					vCompaniesValidationAgent.Command = "GLCompaniesCountForCompanyId";
					vCompaniesValidationAgent.ParameterMap.Add( "PAPRFX", "@companyId" );
					vCompaniesValidationAgent.ReturnParamName = "CompaniesCount";
					vCompaniesValidationAgent.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
					vGetGLCompaniesAgent.AddAgent( vCompaniesValidationAgent );

                    vRetval = vGetGLCompaniesAgent;
                    break;

				// Mirrors the GLM company pipeline with two changes: the first step loads the
				// listed company columns from the config source instead of running AllCompanies,
				// and the uniqueness step checks the in-memory table only, with no service or
				// command. This is the branch GetCompaniesAgent picks when the master GLM check
				// does not return true.
				case "GetGLCompanies_FromConfig":
					CompositeAgent vGetGLCompaniesAgentFromConfig = new CompositeAgent();

                    // Grabs Companies from the config file
                    CustomFileConfigLoaderAgent vGetCompaniesFromConfig = new CustomFileConfigLoaderAgent();
                    vGetCompaniesFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
                    // PAPRFX, the column the GLM variant maps to @companyId, leads the list; the
                    // loader reads only the columns named here.
                    vGetCompaniesFromConfig.Columns.AddRange(new String[] { "PAPRFX", "PADESC", "PAFISC", "PAADDR1", "PAADDR2", "PACITY", "PASTATE",
                                                                         "PAZIP", "PAPHONE", "PAPDATE", "PAFDATE", "PAFEDID", "PAABN", "PABLLVL", "PASUSP" });
                    vGetCompaniesFromConfig.DataSetName = "GLData";
                    vGetCompaniesFromConfig.DataTableName = "GLCompanies";
                    vGetCompaniesFromConfig.FileAbbreviation = "GLM";
                    vGetCompaniesFromConfig.UpdateID = "AllCompanies";
                    vGetCompaniesFromConfig.DomainServiceDataSetName = "GLData";
                    vGetCompaniesFromConfig.DomainServiceDataTableName = "GLCompanies";
                    vGetCompaniesFromConfig.ConfigType = CustomFileConfigType.Alternative;
                    vGetGLCompaniesAgentFromConfig.AddAgent(vGetCompaniesFromConfig);

                    MetaDataTableEventValidatorAgent vCompanySyncAgentFromConfig = new MetaDataTableEventValidatorAgent();
                    vCompanySyncAgentFromConfig.DataSetName = "GLData";
                    vCompanySyncAgentFromConfig.DataTableName = "GLCompanies";
                    vCompanySyncAgentFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
                    vGetGLCompaniesAgentFromConfig.AddAgent(vCompanySyncAgentFromConfig);

                    RowManagementAgent vCompanyRowMgtRetrievalAgentFromConfig = new RowManagementAgent();
                    vCompanyRowMgtRetrievalAgentFromConfig.DataSet = "GLData";
                    vCompanyRowMgtRetrievalAgentFromConfig.TableName = "GLCompanies";
                    vCompanyRowMgtRetrievalAgentFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
                    vCompanyRowMgtRetrievalAgentFromConfig.InstanceName = "CompaniesRowManagementAgent";
                    vCompanyRowMgtRetrievalAgentFromConfig.ManageRowDeletion = RowManagementAgent.RowDeletionManagement.AdjustRowStateToDetached;
                    vGetGLCompaniesAgentFromConfig.AddAgent(vCompanyRowMgtRetrievalAgentFromConfig);

                    UniqueIDValidationAgent vCompaniesValidationAgentConfig = new UniqueIDValidationAgent();
                    vCompaniesValidationAgentConfig.DataSetName = "GLData";
                    vCompaniesValidationAgentConfig.DataTableName = "GLCompanies";
                    vCompaniesValidationAgentConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
                    // With in-memory validation only, no count service is named, so duplicates are
                    // detected within the loaded GLCompanies rows alone.
                    vCompaniesValidationAgentConfig.InMemoryTableValidationOnly = true;
                    vGetGLCompaniesAgentFromConfig.AddAgent( vCompaniesValidationAgentConfig );

                    vRetval = vGetGLCompaniesAgentFromConfig;
					break;

                // Writes through the same AllCompanies command the GLM read uses, so the read and
                // the write agree on one command name.
                case "UpdateCompanies_InGLM":
					// Update the companies in the GLM file
					UpdateFromDataTableAgent vUpdateCompaniesAgent = new UpdateFromDataTableAgent();
					vUpdateCompaniesAgent.CommandGroup = "CRE_GL_DbCommands";
					vUpdateCompaniesAgent.Command = "AllCompanies";
					vUpdateCompaniesAgent.DataSetName = "GLData";
					vUpdateCompaniesAgent.DataTableName = "GLCompanies";

                    vRetval = vUpdateCompaniesAgent;
                    break;

				// Wired like the default accounts updater, pointed at GetGLCompanies_FromGLM and
				// UpdateCompanies_InGLM. The update id here is UpdateCompanies_InGLM, while
				// divisions and base accounts use the UpdateGL prefix, so the strings must be
				// copied exactly.
				case "UpdateCompanies_InConfig":
                    // Companies are updated in the config file
                    CustomFileConfigUpdaterAgent vUpdateCompaniesConfigAgent = new CustomFileConfigUpdaterAgent();
                    vUpdateCompaniesConfigAgent.DataSetName = "GLData";
                    vUpdateCompaniesConfigAgent.DataTableName = "GLCompanies";
                    vUpdateCompaniesConfigAgent.FileAbbreviation = "GLM";
                    vUpdateCompaniesConfigAgent.UpdateID = "AllCompanies";
                    vUpdateCompaniesConfigAgent.DomainServiceName = "GL_Entity_Commands";
                    vUpdateCompaniesConfigAgent.GetCommand = "GetGLCompanies_FromGLM";
                    vUpdateCompaniesConfigAgent.UpdateCommand = "UpdateCompanies_InGLM";
                    vUpdateCompaniesConfigAgent.DomainServiceDataSetName = "GLData";
                    vUpdateCompaniesConfigAgent.DomainServiceDataTableName = "GLCompanies";
                    vUpdateCompaniesConfigAgent.ConfigType = CustomFileConfigType.Alternative;
                    vRetval = vUpdateCompaniesConfigAgent;
					break;

				// Divisions follow the company pipeline with two additions: the event validator
				// also requires PBDESC, and a DivisionPrefixSectionPropagateAgent is added last on
				// GLData and GLDivisions, after the uniqueness check.
				case "GetGLDivisions_FromGLM":
					CompositeAgent vGetGLDivisionsAgent = new CompositeAgent();
					GetDataAgent vGetDivisions = new GetDataAgent();
					vGetDivisions.CommandGroup = "CRE_GL_DbCommands";
					vGetDivisions.Command = "AllDivisions";
					vGetDivisions.ParentDataSetName = "GLData";
					vGetDivisions.ResultingTableName = "GLDivisions";
					vGetGLDivisionsAgent.AddAgent( vGetDivisions );
					
					MetaDataTableEventValidatorAgent vDivisionSyncAgent = new MetaDataTableEventValidatorAgent();
					vDivisionSyncAgent.DataSetName = "GLData";
					vDivisionSyncAgent.DataTableName = "GLDivisions";
					vDivisionSyncAgent.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
					// AdditionalRequiredFields adds PBDESC to what the validator requires for
					// divisions; base accounts do the same with BSTITLE.
					vDivisionSyncAgent.AdditionalRequiredFields.Add( "PBDESC" );
					vGetGLDivisionsAgent.AddAgent( vDivisionSyncAgent );

					RowManagementAgent vDivisionRowMgtRetrievalAgent = new RowManagementAgent();
					vDivisionRowMgtRetrievalAgent.DataSet = "GLData";
					vDivisionRowMgtRetrievalAgent.TableName = "GLDivisions";
					vDivisionRowMgtRetrievalAgent.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
					vDivisionRowMgtRetrievalAgent.InstanceName = "DivisionsRowManagementAgent";
					vDivisionRowMgtRetrievalAgent.ManageRowDeletion = RowManagementAgent.RowDeletionManagement.AdjustRowStateToDetached ;
					vGetGLDivisionsAgent.AddAgent( vDivisionRowMgtRetrievalAgent );

					// Validate that division ids are unique
					UniqueIDValidationAgent vDivisionIdValidationAgent = new UniqueIDValidationAgent();
					vDivisionIdValidationAgent.DataSetName = "GLData";
					vDivisionIdValidationAgent.DataTableName = "GLDivisions";
					vDivisionIdValidationAgent.Service = "GL_Entity_Commands";
					vDivisionIdValidationAgent.Command = "GLDivisionsCountForDivisionId";
					// PBPRFX is mapped to @divisionId for GLDivisionsCountForDivisionId, whose
					// published name DivisionsCount matches ReturnParamName below.
					vDivisionIdValidationAgent.ParameterMap.Add( "PBPRFX", "@divisionId" );
					vDivisionIdValidationAgent.ReturnParamName = "DivisionsCount";
					vDivisionIdValidationAgent.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
					vGetGLDivisionsAgent.AddAgent( vDivisionIdValidationAgent );

					DivisionPrefixSectionPropagateAgent vSetAccountPrefixAAgent = new DivisionPrefixSectionPropagateAgent();
					vSetAccountPrefixAAgent.DataSetName = "GLData";
					vSetAccountPrefixAAgent.DataTableName = "GLDivisions";
					vGetGLDivisionsAgent.AddAgent( vSetAccountPrefixAAgent );

					vRetval = vGetGLDivisionsAgent;
					break;

				// Config branch for divisions: the loader columns start with PBPRFX and PBDESC,
				// ConfigType is Alternative, and uniqueness is checked in memory only. The
				// propagate step is still added last, as in the GLM branch, so both branches end
				// with the same step.
				case "GetGLDivisions_FromConfig":
					CompositeAgent vGetGLDivisionsAgentFromConfig = new CompositeAgent();
                    
					// Grabs Divisions from the config file
					CustomFileConfigLoaderAgent vGetDivisionsFromConfig = new CustomFileConfigLoaderAgent();
					vGetDivisionsFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
					vGetDivisionsFromConfig.Columns.AddRange( new String[] { "PBPRFX", "PBDESC", "PBADDR1", "PBADDR2", "PBCITY", "PBSTATE",
														   "PBZIP", "PBPHONE", "PBALTA", "PBALTB", "PBPDATE", "PBFDATE",
														   "PBFEDID", "PBABN", "PBBLLVL", "PBSUSP" } );
					vGetDivisionsFromConfig.DataSetName = "GLData";
					vGetDivisionsFromConfig.DataTableName = "GLDivisions";
					vGetDivisionsFromConfig.FileAbbreviation = "GLM";
					vGetDivisionsFromConfig.UpdateID = "AllDivisions";
					vGetDivisionsFromConfig.DomainServiceDataSetName = "GLData";
					vGetDivisionsFromConfig.DomainServiceDataTableName = "GLDivisions";
					vGetDivisionsFromConfig.ConfigType = CustomFileConfigType.Alternative;
					vGetGLDivisionsAgentFromConfig.AddAgent( vGetDivisionsFromConfig );
					
					MetaDataTableEventValidatorAgent vDivisionSyncAgentFromConfig = new MetaDataTableEventValidatorAgent();
					vDivisionSyncAgentFromConfig.DataSetName = "GLData";
					vDivisionSyncAgentFromConfig.DataTableName = "GLDivisions";
					vDivisionSyncAgentFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
					vDivisionSyncAgentFromConfig.AdditionalRequiredFields.Add( "PBDESC" );
					vGetGLDivisionsAgentFromConfig.AddAgent( vDivisionSyncAgentFromConfig );

					RowManagementAgent vDivisionRowMgtRetrievalAgentFromConfig = new RowManagementAgent();
					vDivisionRowMgtRetrievalAgentFromConfig.DataSet = "GLData";
					vDivisionRowMgtRetrievalAgentFromConfig.TableName = "GLDivisions";
					vDivisionRowMgtRetrievalAgentFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
					vDivisionRowMgtRetrievalAgentFromConfig.InstanceName = "DivisionsRowManagementAgent";
					vDivisionRowMgtRetrievalAgentFromConfig.ManageRowDeletion = RowManagementAgent.RowDeletionManagement.AdjustRowStateToDetached ;
					vGetGLDivisionsAgentFromConfig.AddAgent( vDivisionRowMgtRetrievalAgentFromConfig );

					// Validate that division ids are unique within the in-memory table
					UniqueIDValidationAgent vDivisionIdValidationAgentFromConfig = new UniqueIDValidationAgent();
					vDivisionIdValidationAgentFromConfig.DataSetName = "GLData";
					vDivisionIdValidationAgentFromConfig.DataTableName = "GLDivisions";
					vDivisionIdValidationAgentFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
					vDivisionIdValidationAgentFromConfig.InMemoryTableValidationOnly = true;
					vGetGLDivisionsAgentFromConfig.AddAgent( vDivisionIdValidationAgentFromConfig);

					DivisionPrefixSectionPropagateAgent vSetAccountPrefixAAgentFromConfig = new DivisionPrefixSectionPropagateAgent();
					vSetAccountPrefixAAgentFromConfig.DataSetName = "GLData";
					vSetAccountPrefixAAgentFromConfig.DataTableName = "GLDivisions";

					vGetGLDivisionsAgentFromConfig.AddAgent( vSetAccountPrefixAAgentFromConfig );

					vRetval = vGetGLDivisionsAgentFromConfig;
					break;

				// Same command, AllDivisions, as the GLM division read, on the same GLData and
				// GLDivisions table.
				case "UpdateGLDivisions_InGLM":
					// Update the divisions in the GLM file
					UpdateFromDataTableAgent vUpdateDivisionsAgent = new UpdateFromDataTableAgent();
					vUpdateDivisionsAgent.CommandGroup = "CRE_GL_DbCommands";
					vUpdateDivisionsAgent.Command = "AllDivisions";
					vUpdateDivisionsAgent.DataSetName = "GLData";
					vUpdateDivisionsAgent.DataTableName = "GLDivisions";
					vRetval = vUpdateDivisionsAgent;
					break;

				// Points the config updater at GetGLDivisions_FromGLM and UpdateGLDivisions_InGLM;
				// both must stay equal to the case labels of this switch.
				case "UpdateGLDivisions_InConfig":
					// Divisions are updated in the config file
					CustomFileConfigUpdaterAgent vUpdateDivisionsConfigAgent = new CustomFileConfigUpdaterAgent();
					vUpdateDivisionsConfigAgent.DataSetName = "GLData";
					vUpdateDivisionsConfigAgent.DataTableName = "GLDivisions";
					vUpdateDivisionsConfigAgent.FileAbbreviation = "GLM";
					vUpdateDivisionsConfigAgent.UpdateID = "AllDivisions";
					vUpdateDivisionsConfigAgent.DomainServiceName = "GL_Entity_Commands";
					vUpdateDivisionsConfigAgent.GetCommand = "GetGLDivisions_FromGLM";
					vUpdateDivisionsConfigAgent.UpdateCommand = "UpdateGLDivisions_InGLM";
					vUpdateDivisionsConfigAgent.DomainServiceDataSetName = "GLData";
					vUpdateDivisionsConfigAgent.DomainServiceDataTableName = "GLDivisions";
					vUpdateDivisionsConfigAgent.ConfigType = CustomFileConfigType.Alternative;
					vRetval = vUpdateDivisionsConfigAgent;
					break;

				// Base account read from GLM: AllBaseAccounts into GLData and GLBaseAccounts, then
				// the validator with BSTITLE required, row management, and a uniqueness check that
				// maps BSBASE to @baseAccountId and reads BaseAccountsCount. The intercompany
				// checkbox step is not here; GetBaseAccountsAgent adds it after whichever branch
				// ran.
				case "GetGLBaseAccounts_FromGLM":
					CompositeAgent vGetGLBaseAccountsAgent = new CompositeAgent();
					
					GetDataAgent vGetBaseAccountsAgent = new GetDataAgent();
					vGetBaseAccountsAgent.CommandGroup = "CRE_GL_DbCommands";
					vGetBaseAccountsAgent.Command = "AllBaseAccounts";
					vGetBaseAccountsAgent.ParentDataSetName = "GLData";
					vGetBaseAccountsAgent.ResultingTableName = "GLBaseAccounts";
					vGetGLBaseAccountsAgent.AddAgent( vGetBaseAccountsAgent );

					MetaDataTableEventValidatorAgent vBaseAccountSyncAgent = new MetaDataTableEventValidatorAgent();
					vBaseAccountSyncAgent.DataSetName = "GLData";
					vBaseAccountSyncAgent.DataTableName = "GLBaseAccounts";
					vBaseAccountSyncAgent.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
					vBaseAccountSyncAgent.AdditionalRequiredFields.Add( "BSTITLE" );
					vGetGLBaseAccountsAgent.AddAgent( vBaseAccountSyncAgent );

					RowManagementAgent vBaseAccountRowMgtRetrievalAgent = new RowManagementAgent();
					vBaseAccountRowMgtRetrievalAgent.DataSet = "GLData";
					vBaseAccountRowMgtRetrievalAgent.TableName = "GLBaseAccounts";
					vBaseAccountRowMgtRetrievalAgent.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
					vBaseAccountRowMgtRetrievalAgent.InstanceName = "BaseAccountsRowManagementAgent";
					vBaseAccountRowMgtRetrievalAgent.ManageRowDeletion = RowManagementAgent.RowDeletionManagement.AdjustRowStateToDetached ;
					vGetGLBaseAccountsAgent.AddAgent( vBaseAccountRowMgtRetrievalAgent );
					
					// Validate that base account ids are unique
					UniqueIDValidationAgent vBaseAccountValidationAgent = new UniqueIDValidationAgent();
					vBaseAccountValidationAgent.DataSetName = "GLData";
					vBaseAccountValidationAgent.DataTableName = "GLBaseAccounts";
					vBaseAccountValidationAgent.Service = "GL_Entity_Commands";
					vBaseAccountValidationAgent.Command = "GLBaseAccountsCountForBaseAccountId";
					vBaseAccountValidationAgent.ParameterMap.Add( "BSBASE", "@baseAccountId" );
					vBaseAccountValidationAgent.ReturnParamName = "BaseAccountsCount";
					vBaseAccountValidationAgent.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
					vGetGLBaseAccountsAgent.AddAgent( vBaseAccountValidationAgent );

					vRetval = vGetGLBaseAccountsAgent;
					break;

				// Config branch for base accounts reads four columns, BSBASE, BSTITLE, BSTYPE and
				// BSICSTS, with ConfigType Alternative, and then applies the same validator, row
				// management and in-memory uniqueness steps as the other config loaders.
				case "GetGLBaseAccounts_FromConfig":
					CompositeAgent vGetGLBaseAccountsAgentFromConfig = new CompositeAgent();
					
					// Grabs Base Accounts from the config file
					CustomFileConfigLoaderAgent vGetBaseAccountsFromConfig = new CustomFileConfigLoaderAgent();
					vGetBaseAccountsFromConfig.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
					vGetBaseAccountsFromConfig.Columns.AddRange( new String[] { "BSBASE", "BSTITLE", "BSTYPE", "BSICSTS" } );
					vGetBaseAccountsFromConfig.DataSetName = "GLData";
					vGetBaseAccountsFromConfig.DataTableName = "GLBaseAccounts";
					vGetBaseAccountsFromConfig.FileAbbreviation = "GLM";
					vGetBaseAccountsFromConfig.UpdateID = "AllBaseAccounts";
					vGetBaseAccountsFromConfig.DomainServiceDataSetName = "GLData";
					vGetBaseAccountsFromConfig.DomainServiceDataTableName = "GLBaseAccounts";
					vGetBaseAccountsFromConfig.ConfigType = CustomFileConfigType.Alternative;
					vGetGLBaseAccountsAgentFromConfig.AddAgent( vGetBaseAccountsFromConfig );

					MetaDataTableEventValidatorAgent vBaseAccountSyncAgentFromConfig = new MetaDataTableEventValidatorAgent();
					vBaseAccountSyncAgentFromConfig.DataSetName = "GLData";
					vBaseAccountSyncAgentFromConfig.DataTableName = "GLBaseAccounts";
					vBaseAccountSyncAgentFromConfig.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
					vBaseAccountSyncAgentFromConfig.AdditionalRequiredFields.Add( "BSTITLE" );
					vGetGLBaseAccountsAgentFromConfig.AddAgent( vBaseAccountSyncAgentFromConfig );

					RowManagementAgent vBaseAccountRowMgtRetrievalAgentFromConfig = new RowManagementAgent();
					vBaseAccountRowMgtRetrievalAgentFromConfig.DataSet = "GLData";
					vBaseAccountRowMgtRetrievalAgentFromConfig.TableName = "GLBaseAccounts";
					vBaseAccountRowMgtRetrievalAgentFromConfig.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
					vBaseAccountRowMgtRetrievalAgentFromConfig.InstanceName = "BaseAccountsRowManagementAgent";
					vBaseAccountRowMgtRetrievalAgentFromConfig.ManageRowDeletion = RowManagementAgent.RowDeletionManagement.AdjustRowStateToDetached ;
					vGetGLBaseAccountsAgentFromConfig.AddAgent( vBaseAccountRowMgtRetrievalAgentFromConfig );

					// Validate that base account ids are unique within the in-memory table
					UniqueIDValidationAgent vBaseAccountValidationAgentFromConfig = new UniqueIDValidationAgent();
					vBaseAccountValidationAgentFromConfig.DataSetName = "GLData";
					vBaseAccountValidationAgentFromConfig.DataTableName = "GLBaseAccounts";
					vBaseAccountValidationAgentFromConfig.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
					vBaseAccountValidationAgentFromConfig.InMemoryTableValidationOnly = true;
					vGetGLBaseAccountsAgentFromConfig.AddAgent( vBaseAccountValidationAgentFromConfig );

					vRetval = vGetGLBaseAccountsAgentFromConfig;
					break;

				// Same AllBaseAccounts command as the GLM read, on GLData and GLBaseAccounts.
				case "UpdateGLBaseAccounts_InGLM":
					// Update the base accounts in the GLM file
					UpdateFromDataTableAgent vUpdateBaseAccountsAgent = new UpdateFromDataTableAgent();
					vUpdateBaseAccountsAgent.CommandGroup = "CRE_GL_DbCommands";
					vUpdateBaseAccountsAgent.Command = "AllBaseAccounts";
					vUpdateBaseAccountsAgent.DataSetName = "GLData";
					vUpdateBaseAccountsAgent.DataTableName = "GLBaseAccounts";
					vRetval = vUpdateBaseAccountsAgent;
					break;

				// Points the config updater at GetGLBaseAccounts_FromGLM and
				// UpdateGLBaseAccounts_InGLM, with the shared UpdateID AllBaseAccounts.
				case "UpdateGLBaseAccounts_InConfig":
					// Base accounts are updated in the config file
					CustomFileConfigUpdaterAgent vUpdateBaseAccountsConfigAgent = new CustomFileConfigUpdaterAgent();
					vUpdateBaseAccountsConfigAgent.DataSetName = "GLData";
					vUpdateBaseAccountsConfigAgent.DataTableName = "GLBaseAccounts";
					vUpdateBaseAccountsConfigAgent.FileAbbreviation = "GLM";
					vUpdateBaseAccountsConfigAgent.UpdateID = "AllBaseAccounts";
					vUpdateBaseAccountsConfigAgent.DomainServiceName = "GL_Entity_Commands";
					vUpdateBaseAccountsConfigAgent.GetCommand = "GetGLBaseAccounts_FromGLM";
					vUpdateBaseAccountsConfigAgent.UpdateCommand = "UpdateGLBaseAccounts_InGLM";
					vUpdateBaseAccountsConfigAgent.DomainServiceDataSetName = "GLData";
					vUpdateBaseAccountsConfigAgent.DomainServiceDataTableName = "GLBaseAccounts";
					vUpdateBaseAccountsConfigAgent.ConfigType = CustomFileConfigType.Alternative;
					vRetval = vUpdateBaseAccountsConfigAgent;
					break;

				// Only the two columns named by FiscalYearEnd and EntryMonth are marked read-only,
				// and the agent gets a table name but no data set name. Two callers reach this id:
				// ConditionalGLTAgentBuilder and Conditional13PeriodSetReadOnlyAgent, and both
				// pass AccountingPeriodTableName in and back out.
				case "ReadOnlyAccountingPeriods":
					// Make the fiscal year end and entry month columns read only
					ReadOnlyColumnsAgent vMakeAccountingPeriodColumnsReadonlyAgent = new ReadOnlyColumnsAgent();
					vMakeAccountingPeriodColumnsReadonlyAgent.DataTableName = GLServiceConstants.AccountingPeriodTableName;
					vMakeAccountingPeriodColumnsReadonlyAgent.ReadOnlyColumns.Add( GLServiceConstants.FiscalYearEnd );
					vMakeAccountingPeriodColumnsReadonlyAgent.ReadOnlyColumns.Add( GLServiceConstants.EntryMonth );

					vRetval = vMakeAccountingPeriodColumnsReadonlyAgent;
					break;

				// Target of the middle prefill step. It maps default account fields through
				// GLAccountMap, and its DataViewName and full accounts table name match two of the
				// input names the calling ServiceCallerAgent lists, DefaultAccounts and
				// AccountsTableName; it works on GLData and GLDefaultAccounts.
				case "PrefillGLAccountsFromConfiguration_Internal":
					PrefillHeaderBaseAccountsAgent vPrefillAccountsAgent = new PrefillHeaderBaseAccountsAgent();
					vPrefillAccountsAgent.DataMapper = GLAccountMap;
					vPrefillAccountsAgent.DataSetName = "GLData";
					vPrefillAccountsAgent.DataTableName = "GLDefaultAccounts";
					vPrefillAccountsAgent.DataViewName = "DefaultAccounts";
					vPrefillAccountsAgent.GLFullAccountsDataTableName = GLServiceConstants.AccountsTableName;
					vRetval = vPrefillAccountsAgent;
					break;

			} // End of switch
			// Null here means agentId matched no case.
			return vRetval;
		}


		#region Property accessors for various composite agents

        /// <summary>
        /// Returns the conditional agent which makes the Accounting Periods columns read only
		/// depending on the summarized 13 Period Accounting usage.
        /// </summary>
		/// <returns>ConditionalServiceCallerAgent</returns>
        private static IAgent Conditional13PeriodSetReadOnlyAgent
        {
            // Each read builds a new conditional agent. It calls
            // GLUses13PeriodAccounting_Summarized on this service and compares the
            // GL13PeriodAccountingUsage result with the string "1", a name distinct from the four
            // counts that command lists; on a match it runs ReadOnlyAccountingPeriods with the
            // accounting period table passed in and returned.
            get
            {
                ConditionalServiceCallerAgent vSetAccPrdSocialColReadOnlyAgent = new ConditionalServiceCallerAgent();
                vSetAccPrdSocialColReadOnlyAgent.Service = "GL_Entity_Commands";
                vSetAccPrdSocialColReadOnlyAgent.Command = "GLUses13PeriodAccounting_Summarized";
                vSetAccPrdSocialColReadOnlyAgent.ConditionalReturnParamName = "GL13PeriodAccountingUsage";
                vSetAccPrdSocialColReadOnlyAgent.ConditionSuccessValue = "1";

				vSetAccPrdSocialColReadOnlyAgent.OnSuccess.Service = "GL_Entity_Commands";
				vSetAccPrdSocialColReadOnlyAgent.OnSuccess.Command = "ReadOnlyAccountingPeriods";
				vSetAccPrdSocialColReadOnlyAgent.OnSuccess.InputParamNames.Add( GLServiceConstants.AccountingPeriodTableName );
				vSetAccPrdSocialColReadOnlyAgent.OnSuccess.ReturnParams.Add( GLServiceConstants.AccountingPeriodTableName );

                return vSetAccPrdSocialColReadOnlyAgent;
            }
        }

		/// <summary>
		/// Returns the composite agent which handles getting all Accounting periods.
		/// </summary>
		/// <returns>CompositeAgent</returns>
			private static IAgent GetAccountingPeriodAgent
		{
			// Builds a one-row accounting period table with two columns, lists it as an output,
			// then appends conditional steps in this order: read-only columns when current.GLT
			// exists, read-only columns when 13-period usage is "1", and one call per application
			// for AP, AR, CM, CN, JC and PR, each handed the same table.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();
				GetTableBuilderDataAgent vInitializeAccountingPeriodAgent = new GetTableBuilderDataAgent();
				vInitializeAccountingPeriodAgent.ResultingTableName = GLServiceConstants.AccountingPeriodTableName;
				vInitializeAccountingPeriodAgent.ResultingTableColumns = new DataColumn[2];
				vInitializeAccountingPeriodAgent.InitialRowColumnValues = new object[2];
				// Index trace: the FiscalYearEnd column and its DateTime(1,1,1) value both go to
				// slot 0 and the post-increment moves the index to 1; EntryMonth and 0 go to slot
				// 1 and the index ends at 2, the length of both arrays. Adding a column means
				// growing both arrays together, or SetValue throws IndexOutOfRangeException.
				int vColumnAddIndex = 0;
				DataColumn vNewAccountingPeriodColumnItem = new DataColumn(GLServiceConstants.FiscalYearEnd, Type.GetType("System.DateTime"));
				vInitializeAccountingPeriodAgent.ResultingTableColumns.SetValue(vNewAccountingPeriodColumnItem, vColumnAddIndex);
				vInitializeAccountingPeriodAgent.InitialRowColumnValues.SetValue(new DateTime(1,1,1), vColumnAddIndex++);
				vNewAccountingPeriodColumnItem = new DataColumn(GLServiceConstants.EntryMonth, Type.GetType("System.UInt16"));
				vInitializeAccountingPeriodAgent.ResultingTableColumns.SetValue(vNewAccountingPeriodColumnItem, vColumnAddIndex);
				vInitializeAccountingPeriodAgent.InitialRowColumnValues.SetValue(0, vColumnAddIndex++);

				vRetVal.AddAgent( vInitializeAccountingPeriodAgent );

				// The table name is listed as an output right after the table is built, ahead of
				// the conditional steps that modify it.
				OutputParamsAgent vOutputParams = new OutputParamsAgent();
				vOutputParams.OutputParams.Add( vInitializeAccountingPeriodAgent.ResultingTableName );
				vRetVal.AddAgent( vOutputParams );


				// Both read-only steps target ReadOnlyAccountingPeriods, one keyed on the current
				// GLT file and one on 13-period usage, so either condition can mark the columns
				// read-only.
				vRetVal.AddAgent( ConditionalGLTAgentBuilder("ReadOnlyAccountingPeriods", vInitializeAccountingPeriodAgent.ResultingTableName) );
				vRetVal.AddAgent(Conditional13PeriodSetReadOnlyAgent);
				// Each module call is conditioned on that application being installed, and passes
				// the module's data set first and the accounting period table second. JC takes its
				// data set name from JCServiceConstants.DataSetName, while the others use literals
				// such as APData.
				vRetVal.AddAgent( InstalledApplicationAgentBuilder("AP", "AP_Entity_Commands", "GetAPAccountingPeriods", new string[] { vInitializeAccountingPeriodAgent.ResultingTableName}, "APData" ));
				vRetVal.AddAgent( InstalledApplicationAgentBuilder("AR", "AR_Entity_Commands", "GetARAccountingPeriods", new string[] { vInitializeAccountingPeriodAgent.ResultingTableName}, "ARData" ));
                vRetVal.AddAgent( InstalledApplicationAgentBuilder("CM", "CM_Entity_Commands", "GetCMAccountingPeriods", new string[] { vInitializeAccountingPeriodAgent.ResultingTableName}, "CMData" ));
				vRetVal.AddAgent( InstalledApplicationAgentBuilder("CN", "CN_Entity_Commands", "GetCNAccountingPeriods", new string[] { vInitializeAccountingPeriodAgent.ResultingTableName}, "CNData" ));
				vRetVal.AddAgent( InstalledApplicationAgentBuilder("JC", "JC_Entity_Commands", "GetJCAccountingPeriods", new string[] { vInitializeAccountingPeriodAgent.ResultingTableName}, JCServiceConstants.DataSetName ));
				vRetVal.AddAgent( InstalledApplicationAgentBuilder("PR", "PR_Entity_Commands", "GetPRAccountingPeriods", new string[] { vInitializeAccountingPeriodAgent.ResultingTableName}, "PRData" ));
				
				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating Accounting periods.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateAccountingPeriodsAgent
        {
            // Makes the same six installed-application calls with no extra input names, so each
            // module receives only its own data set. This composite holds no GL write step of its
            // own.
            get
            {
				CompositeAgent vRetVal = new CompositeAgent();

                vRetVal.AddAgent( InstalledApplicationAgentBuilder("AP", "AP_Entity_Commands", "UpdateAPAccountingPeriods", null, "APData" ));
                vRetVal.AddAgent( InstalledApplicationAgentBuilder("AR", "AR_Entity_Commands", "UpdateARAccountingPeriods", null, "ARData" ));
                vRetVal.AddAgent( InstalledApplicationAgentBuilder("CM", "CM_Entity_Commands", "UpdateCMAccountingPeriods", null, "CMData" ));
                vRetVal.AddAgent( InstalledApplicationAgentBuilder("CN", "CN_Entity_Commands", "UpdateCNAccountingPeriods", null, "CNData" ));
                vRetVal.AddAgent( InstalledApplicationAgentBuilder("JC", "JC_Entity_Commands", "UpdateJCAccountingPeriods", null, JCServiceConstants.DataSetName ));
                vRetVal.AddAgent( InstalledApplicationAgentBuilder("PR", "PR_Entity_Commands", "UpdatePRAccountingPeriods", null, "PRData" ));

                return vRetVal;
            }
        }

		/// <summary>
		/// Returns the composite agent which handles getting all GL Default Accounts.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent GetDefaultGLAccountsAgent
		{
			// First prefill step: calls GetGLDefaultAccounts back on this service and asks for
			// GLData in return, then adds calls to AP, AR, CM, JC and PR for their GL accounts,
			// each conditioned on that module's interface to GL being active. CN is not in this
			// list.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				// Get the default accounts from the GLM or CFG file
				ServiceCallerAgent vCheckForGLMAgent = new ServiceCallerAgent();
				vCheckForGLMAgent.Service = "GL_Entity_Commands";
				vCheckForGLMAgent.Command = "GetGLDefaultAccounts";
				vCheckForGLMAgent.ReturnParams.Add( "GLData" );

				vRetVal.AddAgent( vCheckForGLMAgent );

				// Call the agent to retrieve the GL accounts
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AP", "GL", "AP_Entity_Commands", "GetAPGLAccounts", null, "APData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AR", "GL", "AR_Entity_Commands", "GetARGLAccounts", null, "ARData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("CM", "GL", "CM_Entity_Commands", "GetCMGLAccounts", null, "CMData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("JC", "GL", "JC_Entity_Commands", "GetJCGLAccounts", null, JCServiceConstants.DataSetName ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("PR", "GL", "PR_Entity_Commands", "GetPRGLAccounts", null, "PRData" ));
				
				
				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating default GL accounts.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateDefaultGLAccountsAgent
		{
			// Middle prefill step: calls PrefillGLAccountsFromConfiguration_Internal with
			// DefaultAccounts, the accounts table name and GLData as input names, and GLData
			// returned. The module calls then pass two names each: AP, AR and CM pass
			// GLBaseAccounts, while JC and PR pass AccountsTableName, each with DefaultAccounts.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				ServiceCallerAgent vPrefillAccountsAgent = new ServiceCallerAgent();
				vPrefillAccountsAgent.Service = "GL_Entity_Commands";
				vPrefillAccountsAgent.Command = "PrefillGLAccountsFromConfiguration_Internal";
				vPrefillAccountsAgent.InputParamNames.Add( "DefaultAccounts" );
				vPrefillAccountsAgent.InputParamNames.Add( GLServiceConstants.AccountsTableName );
				vPrefillAccountsAgent.InputParamNames.Add( "GLData" );
				vPrefillAccountsAgent.ReturnParams.Add( "GLData" );

				vRetVal.AddAgent( vPrefillAccountsAgent );

				// Call the agent to prefill the GL accounts
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AP", "GL", "AP_Entity_Commands", "PrefillAPGLAccountsFromConfiguration", new string[]{"GLBaseAccounts", "DefaultAccounts"}, "APData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AR", "GL", "AR_Entity_Commands", "PrefillARGLAccountsFromConfiguration", new string[]{"GLBaseAccounts", "DefaultAccounts"}, "ARData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("CM", "GL", "CM_Entity_Commands", "PrefillCMGLAccountsFromConfiguration", new string[]{"GLBaseAccounts", "DefaultAccounts"}, "CMData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("JC", "GL", "JC_Entity_Commands", "PrefillJCGLAccountsFromConfiguration", new string[]{GLServiceConstants.AccountsTableName, "DefaultAccounts"}, JCServiceConstants.DataSetName ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("PR", "GL", "PR_Entity_Commands", "PrefillPRGLAccountsFromConfiguration", new string[]{GLServiceConstants.AccountsTableName, "DefaultAccounts"}, "PRData" ));
				
				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles persisting the G/L default accounts updates.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent PersistDefaultGLAccountsAgent
		{
			// Final prefill step: sends GLData to UpdateDefaultAccounts on this service, which
			// resolves to UpdateGLDefaultAccountsAgent, then has AP, AR, CM, JC and PR write their
			// own GL accounts when their interface to GL is active.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				// Update the default accounts in the GLM or CFG file
				ServiceCallerAgent vPersistPostedAccountsAgent = new ServiceCallerAgent();
				vPersistPostedAccountsAgent.Service = "GL_Entity_Commands";
				vPersistPostedAccountsAgent.Command = "UpdateDefaultAccounts";
				vPersistPostedAccountsAgent.InputParamNames.Add( "GLData" );

				vRetVal.AddAgent( vPersistPostedAccountsAgent );

				// Call the agent to persist the GL accounts
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AP", "GL", "AP_Entity_Commands", "UpdateAPGLAccounts", null, "APData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AR", "GL", "AR_Entity_Commands", "UpdateARGLAccounts", null, "ARData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("CM", "GL", "CM_Entity_Commands", "UpdateCMGLAccounts", null, "CMData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("JC", "GL", "JC_Entity_Commands", "UpdateJCGLAccounts", null, JCServiceConstants.DataSetName ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("PR", "GL", "PR_Entity_Commands", "UpdatePRGLAccounts", null, "PRData" ));
				
				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles getting Intercompany Accounts.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent GetIntercompanyAccountsAgent
		{
			// Same two-slot build as the accounting periods table, here with string columns for
			// the intercompany payable and receivable base accounts, each starting with an empty
			// string. The module calls go to AP, AR, CM and PR and are conditioned on an active
			// interface to GL, not on installation.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();
				GetTableBuilderDataAgent vInitializeIntercompanyAccountsAgent = new GetTableBuilderDataAgent();
				vInitializeIntercompanyAccountsAgent.ResultingTableName = GLServiceConstants.IntercompanyAccountsTableName;
				vInitializeIntercompanyAccountsAgent.ResultingTableColumns = new DataColumn[2];
				vInitializeIntercompanyAccountsAgent.InitialRowColumnValues = new object[2];
				int vColumnAddIndex = 0;
				DataColumn vNewIntercompanyAccountItem = new DataColumn(GLServiceConstants.IntercompanyPayableBaseAccount, Type.GetType("System.String"));
				vInitializeIntercompanyAccountsAgent.ResultingTableColumns.SetValue(vNewIntercompanyAccountItem, vColumnAddIndex);
				vInitializeIntercompanyAccountsAgent.InitialRowColumnValues.SetValue("", vColumnAddIndex++);
				vNewIntercompanyAccountItem = new DataColumn(GLServiceConstants.IntercompanyReceivableBaseAccount, Type.GetType("System.String"));
				vInitializeIntercompanyAccountsAgent.ResultingTableColumns.SetValue(vNewIntercompanyAccountItem, vColumnAddIndex);
				vInitializeIntercompanyAccountsAgent.InitialRowColumnValues.SetValue("", vColumnAddIndex++);
				
				vRetVal.AddAgent( vInitializeIntercompanyAccountsAgent );

				OutputParamsAgent vOutputParams = new OutputParamsAgent();
				vOutputParams.OutputParams.Add( vInitializeIntercompanyAccountsAgent.ResultingTableName );
				vRetVal.AddAgent( vOutputParams );

				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AP", "GL", "AP_Entity_Commands", "GetAPIntercompanyAccounts", new string[] { vInitializeIntercompanyAccountsAgent.ResultingTableName}, "APData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AR", "GL", "AR_Entity_Commands", "GetARIntercompanyAccounts", new string[] { vInitializeIntercompanyAccountsAgent.ResultingTableName}, "ARData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("CM", "GL", "CM_Entity_Commands", "GetCMIntercompanyAccounts", new string[] { vInitializeIntercompanyAccountsAgent.ResultingTableName}, "CMData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("PR", "GL", "PR_Entity_Commands", "GetPRIntercompanyAccounts", new string[] { vInitializeIntercompanyAccountsAgent.ResultingTableName}, "PRData" ));
				
				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating Intercompany Accounts.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateIntercompanyAccountsAgent
		{
			// Writes only through the four modules, AP, AR, CM and PR, each conditioned on its
			// interface to GL; no GL step is included.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AP", "GL", "AP_Entity_Commands", "UpdateAPIntercompanyAccounts", null, "APData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("AR", "GL", "AR_Entity_Commands", "UpdateARIntercompanyAccounts", null, "ARData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("CM", "GL", "CM_Entity_Commands", "UpdateCMIntercompanyAccounts", null, "CMData" ));
				vRetVal.AddAgent( ActiveInterfaceAgentBuilder("PR", "GL", "PR_Entity_Commands", "UpdatePRIntercompanyAccounts", null, "PRData" ));

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles getting the G/L default accounts
		/// from the GLM file when it exists, otherwise from the config file.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent GetGLDefaultAccountsAgent
		{
			// The metadata validator is added after the GLM or config branch, so it is attached to
			// GLDefaultAccounts whichever branch filled that table.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				vRetVal.AddAgent( GLMConditionalAgentBuilder("GetGLDefaultAccounts_FromGLM", "GetGLDefaultAccounts_FromConfig") );

				// Call a meta data agent to synchronize the data with the .GLM table
				MetaDataTableEventValidatorAgent vMetaDataAgent = new MetaDataTableEventValidatorAgent();
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.DataTableName = "GLDefaultAccounts";
				vMetaDataAgent.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
				vRetVal.AddAgent( vMetaDataAgent );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating the G/L default accounts
		/// in the GLM file when it exists, otherwise in the config file.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateGLDefaultAccountsAgent
		{
			// The concurrency check on GLM_MASTER_FISCAL_CONTROLS is placed before the branch, so
			// it comes ahead of both the GLM write and the config write.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				// Check for concurrency errors
				MetaDataTableValidatorAgent vMetaDataAgent = new MetaDataTableValidatorAgent();
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.DataTableName = "GLDefaultAccounts";
				vMetaDataAgent.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
				vRetVal.AddAgent( vMetaDataAgent );

				vRetVal.AddAgent( GLMConditionalAgentBuilder("UpdateGLDefaultAccounts_InGLM", "UpdateGLDefaultAccounts_InConfig") );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the agent which handles getting the G/L companies
		/// from the GLM file when it exists, otherwise from the config file.
		/// </summary>
		/// <returns>ConditionalServiceCallerAgent</returns>
		private static IAgent GetCompaniesAgent
		{
			// Returns the conditional agent alone, unlike base accounts; for companies no step
			// follows the branch.
			get
			{
				return GLMConditionalAgentBuilder("GetGLCompanies_FromGLM", "GetGLCompanies_FromConfig");
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating the G/L companies
		/// in the GLM file when it exists, otherwise in the config file.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateCompaniesAgent
		{
			// Validator first, then the GLM or config write, the same order used by every update
			// property in this class.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				// Check for concurrency errors
				MetaDataTableValidatorAgent vMetaDataAgent = new MetaDataTableValidatorAgent();
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.DataTableName = "GLCompanies";
				vMetaDataAgent.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
				vRetVal.AddAgent( vMetaDataAgent );

				vRetVal.AddAgent( GLMConditionalAgentBuilder("UpdateCompanies_InGLM", "UpdateCompanies_InConfig") );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the agent which handles getting the G/L divisions
		/// from the GLM file when it exists, otherwise from the config file.
		/// </summary>
		/// <returns>ConditionalServiceCallerAgent</returns>
		private static IAgent GetDivisionsAgent
		{
			get
			{
				// Returns the bare conditional agent, as companies do.
				return GLMConditionalAgentBuilder("GetGLDivisions_FromGLM", "GetGLDivisions_FromConfig");
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating the G/L divisions
		/// in the GLM file when it exists, otherwise in the config file.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateDivisionsAgent
		{
			get
			{
				// Checks GLM_MASTER_ACCOUNT_PREFIX_AB before branching to the GLM or config
				// division write.
				CompositeAgent vRetVal = new CompositeAgent();

				// Check for concurrency errors
				MetaDataTableValidatorAgent vMetaDataAgent = new MetaDataTableValidatorAgent();
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.DataTableName = "GLDivisions";
				vMetaDataAgent.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
				vRetVal.AddAgent( vMetaDataAgent );

				vRetVal.AddAgent( GLMConditionalAgentBuilder("UpdateGLDivisions_InGLM", "UpdateGLDivisions_InConfig") );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles getting the G/L base accounts
		/// from the GLM file when it exists, otherwise from the config file.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent GetBaseAccountsAgent
		{
			// The checkbox step comes after the branch, so it works on GLData and GLBaseAccounts
			// whichever source filled them.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				vRetVal.AddAgent( GLMConditionalAgentBuilder("GetGLBaseAccounts_FromGLM", "GetGLBaseAccounts_FromConfig") );

				// Set up the intercompany checkbox of the base accounts
				BaseAccountIntercompanyCheckboxAgent vIntercompanyCheckboxAgent = new BaseAccountIntercompanyCheckboxAgent();
				vIntercompanyCheckboxAgent.DataSetName = "GLData";
				vIntercompanyCheckboxAgent.DataTableName = "GLBaseAccounts";
				vRetVal.AddAgent( vIntercompanyCheckboxAgent );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating the G/L base accounts
		/// in the GLM file when it exists, otherwise in the config file.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateBaseAccountsAgent
		{
			get
			{
				// Checks GLM_MASTER_BASE_ACCOUNT before branching to the GLM or config base
				// account write.
				CompositeAgent vRetVal = new CompositeAgent();

				// Check for concurrency errors
				MetaDataTableValidatorAgent vMetaDataAgent = new MetaDataTableValidatorAgent();
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.DataTableName = "GLBaseAccounts";
				vMetaDataAgent.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
				vRetVal.AddAgent( vMetaDataAgent );

				vRetVal.AddAgent( GLMConditionalAgentBuilder("UpdateGLBaseAccounts_InGLM", "UpdateGLBaseAccounts_InConfig") );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the agent which handles getting all G/L accounts.
		/// </summary>
		/// <returns>GetDataAgent</returns>
		private static IAgent GetAccountsAgent
		{
			// A single data agent, not a composite: AllAccounts into AccountsTableName with no
			// parent data set. The same table name is passed as an input name to the prefill
			// steps.
			get
			{
				GetDataAgent vGetAccountsAgent = new GetDataAgent();
				vGetAccountsAgent.CommandGroup = "CRE_GL_DbCommands";
				vGetAccountsAgent.Command = "AllAccounts";
				vGetAccountsAgent.ResultingTableName = GLServiceConstants.AccountsTableName;

				return vGetAccountsAgent;
			}
		}
		#endregion Property accessors for various composite agents

		#region Private setup methods for creating/if necessary a GLM file

		/// <summary>
		/// Returns the composite agent which handles updating the G/L Fiscal Controls entity.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent InitializeFiscalControlsHeader
		{
			// Three steps in this order: read fiscal controls, fill a blank row with
			// GLMFiscalControlsInitializerAgent, then write through UpdateFiscalControlsAgent,
			// which places its validator ahead of the update.
			get
			{
				CompositeAgent vCompAgent = new CompositeAgent();

				// Grab the Fiscal Controls table (this creates the empty table when no data exists)
				vCompAgent.AddAgent( GetFiscalControlsAgent );

				// Create the blank row
				GLMFiscalControlsInitializerAgent vInitializeGLMFiscalControlsHeaderAgent = new GLMFiscalControlsInitializerAgent();
				vCompAgent.AddAgent( vInitializeGLMFiscalControlsHeaderAgent );

				vCompAgent.AddAgent( UpdateFiscalControlsAgent );

				return vCompAgent;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating the G/L Account Format entity.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent InitializeAccountFormatHeader
		{
			// Adds a read of the account field code sections into GLData and Sections between the
			// format read and the initializer, so both tables are requested before
			// GLMAccountFormatInitializerAgent is added, followed by the write through
			// UpdateAccountFormatAgent.
			get
			{
				CompositeAgent vCompAgent = new CompositeAgent();

				// Grab the Account Format table (this creates the empty table when no data exists)
				vCompAgent.AddAgent( GetAccountFormatAgent );

				// We need to get the sections
				GetDataAgent vGetSectionsFormatAgent = new GetDataAgent();
				vGetSectionsFormatAgent.CommandGroup = "CRE_System_Commands";
				vGetSectionsFormatAgent.Command = "GetFieldCodeSections";
				vGetSectionsFormatAgent.ParentDataSetName = "GLData";
				vGetSectionsFormatAgent.ResultingTableName = "Sections";
				// The @fieldCode value is handed over through SetWorkingSetValueOnActivate rather
				// than through InputParams as on the conditional agents in this class.
				vGetSectionsFormatAgent.SetWorkingSetValueOnActivate("@fieldCode", GLServiceConstants.AccountCustomFieldCode);

				vCompAgent.AddAgent( vGetSectionsFormatAgent );

				// Create the blank row
				GLMAccountFormatInitializerAgent vInitializeGLMAccountFormatHeaderAgent = new GLMAccountFormatInitializerAgent();
				vCompAgent.AddAgent( vInitializeGLMAccountFormatHeaderAgent );

				vCompAgent.AddAgent( UpdateAccountFormatAgent );

				return vCompAgent;
			}
		}
		#endregion Private setup methods for creating/if necessary a GLM file

		#region Property accessors for agents which handle GLM file data
		/// <summary>
		/// Returns the composite agent which handles getting G/L Fiscal Controls entity information
		/// </summary>
		/// <returns>IAgent</returns>
		private static IAgent GetFiscalControlsAgent
		{
			// Reads CoreFiscalControls into GLData under FiscalControlsTableName and ties it to
			// GLM_MASTER_FISCAL_CONTROLS, the same source table the default accounts pipelines
			// use.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				// Get the core fiscal controls
				GetDataAgent vGetFiscalControlsAgent = new GetDataAgent();
				vGetFiscalControlsAgent.CommandGroup = "CRE_GL_DbCommands";
				vGetFiscalControlsAgent.Command = "CoreFiscalControls";
				vGetFiscalControlsAgent.ParentDataSetName = "GLData";
				vGetFiscalControlsAgent.ResultingTableName = GLServiceConstants.FiscalControlsTableName;
				vRetVal.AddAgent( vGetFiscalControlsAgent );

				// Call a meta data agent to synchronize the data with the .GLM table
				MetaDataTableEventValidatorAgent vMetaDataAgent = new MetaDataTableEventValidatorAgent();
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.DataTableName = GLServiceConstants.FiscalControlsTableName;
				vMetaDataAgent.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
				vRetVal.AddAgent( vMetaDataAgent );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating G/L Fiscal Controls entity information.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateFiscalControlsAgent
		{
			// The validator and the update both target GLData and FiscalControlsTableName, and the
			// update reuses the CoreFiscalControls command used for reading.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();
				
				// Call the meta data agent to check for concurrency errors on the .GLM entity
				MetaDataTableValidatorAgent vMetaDataAgent = new MetaDataTableValidatorAgent();
				vMetaDataAgent.DataTableName = GLServiceConstants.FiscalControlsTableName;
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
				vRetVal.AddAgent( vMetaDataAgent );

				// Update the core fiscal controls
				UpdateFromDataTableAgent vUpdateFiscalControlsAgent = new UpdateFromDataTableAgent();
				vUpdateFiscalControlsAgent.CommandGroup = "CRE_GL_DbCommands";
				vUpdateFiscalControlsAgent.Command = "CoreFiscalControls";
				vUpdateFiscalControlsAgent.DataSetName = "GLData";
				vUpdateFiscalControlsAgent.DataTableName = GLServiceConstants.FiscalControlsTableName;
				vRetVal.AddAgent( vUpdateFiscalControlsAgent );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles getting G/L Account Format entity information
		/// </summary>
		/// <returns>IAgent</returns>
		private static IAgent GetAccountFormatAgent
		{
			// Reads AccountFormat into GLData under AccountFormatTableName and ties it to
			// GLM_MASTER_ACCOUNT_FORMAT.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();

				// Get the account format
				GetDataAgent vGetAccountFormatAgent = new GetDataAgent();
				vGetAccountFormatAgent.CommandGroup = "CRE_GL_DbCommands";
				vGetAccountFormatAgent.Command = "AccountFormat";
				vGetAccountFormatAgent.ParentDataSetName = "GLData";
				vGetAccountFormatAgent.ResultingTableName = GLServiceConstants.AccountFormatTableName;
				vRetVal.AddAgent( vGetAccountFormatAgent );

				// Call a meta data agent to synchronize the data with the .GLM table
				MetaDataTableEventValidatorAgent vMetaDataAgent = new MetaDataTableEventValidatorAgent();
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.DataTableName = GLServiceConstants.AccountFormatTableName;
				vMetaDataAgent.SourceTableName = "GLM_MASTER_ACCOUNT_FORMAT";
				vRetVal.AddAgent( vMetaDataAgent );

				return vRetVal;
			}
		}

		/// <summary>
		/// Returns the composite agent which handles updating G/L Account Format entity information.
		/// </summary>
		/// <returns>CompositeAgent</returns>
		private static IAgent UpdateAccountFormatAgent
		{
			// Validator on GLM_MASTER_ACCOUNT_FORMAT first, then the AccountFormat write to the
			// same table.
			get
			{
				CompositeAgent vRetVal = new CompositeAgent();
				
				// Call the meta data agent to check for concurrency errors on the .GLM entity
				MetaDataTableValidatorAgent vMetaDataAgent = new MetaDataTableValidatorAgent();
				vMetaDataAgent.DataTableName = GLServiceConstants.AccountFormatTableName;
				vMetaDataAgent.DataSetName = "GLData";
				vMetaDataAgent.SourceTableName = "GLM_MASTER_ACCOUNT_FORMAT";
				vRetVal.AddAgent( vMetaDataAgent );

				// Update the account format
				UpdateFromDataTableAgent vUpdateAccountFormatAgent = new UpdateFromDataTableAgent();
				vUpdateAccountFormatAgent.CommandGroup = "CRE_GL_DbCommands";
				vUpdateAccountFormatAgent.Command = "AccountFormat";
				vUpdateAccountFormatAgent.DataSetName = "GLData";
				vUpdateAccountFormatAgent.DataTableName = GLServiceConstants.AccountFormatTableName;
				vRetVal.AddAgent( vUpdateAccountFormatAgent );

				return vRetVal;
			}
		}
		#endregion Property accessors for agents which handle GLM file data

        #region Helper methods


		/// <summary>
		/// Returns an IAgent that, conditional on the passed in application's installed state
		/// and whether or not the specified data set exists, can be chained into a composite agent
		/// and call whatever service is named in the first two parameters passed in.
		/// </summary>
		/// <param name="sAppAbbr">the two character abbreviation for the application such as AP, GL, AR, etc...</param>
		/// <param name="sServiceName">The name of the service as specified in its manifest such as AP_Entity_Commands</param>
		/// <param name="sCommand">The name of the command to retrieve for the service</param>
		/// <param name="sInputParamNames">a collection of DataSet names that the output of the command to retrieve goes into</param>
		/// <param name="sReturnParamName">the name of the resulting agent that gets filled with data.</param>
		/// <returns>IAgent</returns>
		private static IAgent InstalledApplicationAgentBuilder(string sAppAbbr, string sServiceName, string sCommand, string[] sInputParamNames, string sReturnParamName)
		{
			// Trace for the AP accounting period call: ApplicationInstalled with @abbr AP is
			// compared with "1"; on success AP_Entity_Commands runs GetAPAccountingPeriods with
			// input names APData then the accounting period table, and APData comes back. The data
			// set name is always first among the input names.
			ConditionalServiceCallerAgent vRetVal = new ConditionalServiceCallerAgent();
			vRetVal.Service = "DataFolderConfigurationService";
			vRetVal.Command = "ApplicationInstalled";
			vRetVal.InputParams.Add( "@abbr", sAppAbbr );
			vRetVal.ConditionalReturnParamName = "ApplicationInstalled";
			vRetVal.ConditionSuccessValue = "1";
			vRetVal.OnSuccess.Service = sServiceName;
			vRetVal.OnSuccess.Command = sCommand;
			vRetVal.OnSuccess.InputParamNames.Add( sReturnParamName );
			// A null or empty array adds nothing, so the update calls that pass null send only the
			// data set name.
			if( ( sInputParamNames != null ) && ( sInputParamNames.Length > 0 ) )
			{
				vRetVal.OnSuccess.InputParamNames.AddRange( sInputParamNames );
			}

			vRetVal.OnSuccess.ReturnParams.Add( sReturnParamName );
			// Export is switched on here and in ActiveInterfaceAgentBuilder, but not in the two
			// file-check builders below.
			vRetVal.OnSuccess.ExportReturnParams = true;

			return vRetVal;
		}

		/// <summary>
		/// Returns an IAgent that, conditional on the interface between the two applications
		/// and whether or not the specified data set exists, can be chained into a composite agent
		/// and call whatever service is named in the first two parameters passed in.
		/// </summary>
		/// <param name="sSourceApp">the two character abbreviation for the source application such as AP, GL, AR, etc...</param>
		/// <param name="SDestApp">the two character abbreviation for the destination application such as AP, GL, AR, etc...</param>
		/// <param name="sServiceName">The name of the service as specified in its manifest such as AP_Entity_Commands</param>
		/// <param name="sCommand">The name of the command to retrieve for the service</param>
		/// <param name="sInputParamNames">a collection of DataSet names that the output of the command to retrieve goes into</param>
		/// <param name="sReturnParamName">the name of the resulting agent that gets filled with data.</param>
		/// <returns>IAgent</returns>
		private static IAgent ActiveInterfaceAgentBuilder(string sSourceApp, string SDestApp, string sServiceName, string sCommand, string[] sInputParamNames, string sReturnParamName)
		{
			// Example: JC with GL calls InterfaceActive with @sourceApp JC and @destApp GL and
			// compares the result with "1". Every call in this class passes GL as the destination.
			// Input names follow the same order as in InstalledApplicationAgentBuilder.
			ConditionalServiceCallerAgent vRetVal = new ConditionalServiceCallerAgent();
			vRetVal.Service = "DataFolderConfigurationService";
			vRetVal.Command = "InterfaceActive";
			vRetVal.InputParams.Add( "@sourceApp", sSourceApp );
            vRetVal.InputParams.Add( "@destApp", SDestApp );
			vRetVal.ConditionalReturnParamName = "InterfaceActive";
			vRetVal.ConditionSuccessValue = "1";
			vRetVal.OnSuccess.Service = sServiceName;
			vRetVal.OnSuccess.Command = sCommand;
			vRetVal.OnSuccess.InputParamNames.Add( sReturnParamName );
			// As above, a null or empty array leaves the data set name as the only input name.
			if( ( sInputParamNames != null ) && ( sInputParamNames.Length > 0 ) )
			{
				vRetVal.OnSuccess.InputParamNames.AddRange( sInputParamNames );
			}

			vRetVal.OnSuccess.ReturnParams.Add( sReturnParamName );
			vRetVal.OnSuccess.ExportReturnParams = true;

			return vRetVal;
		}

		/// <summary>
		/// Returns an IAgent that, conditional on the specified GLT file and whether or not the specified data set exists, can be chained into a composite agent and call whatever service is specified.
		/// </summary>
		/// <param name="sSuccessCommand">the name of the agent to execute when successful</param>
		/// <param name="sTableName">the name of the resulting agent that gets filled with data.</param>
		/// <returns>IAgent</returns>
		private static IAgent ConditionalGLTAgentBuilder(string sSuccessCommand, string sTableName)
		{
			// Checks the current GLT file rather than the master GLM file, passes sTableName both
			// in and back out, and sets no failure command or export flag. Its only use passes
			// ReadOnlyAccountingPeriods with the accounting period table.
			ConditionalServiceCallerAgent vRetVal = new ConditionalServiceCallerAgent();
			vRetVal.Service = "DataFolderConfigurationService";
			vRetVal.Command = "FileExists";
			vRetVal.InputParams.Add( "@filename", "current" );
			vRetVal.InputParams.Add( "@extension", "GLT" );
			vRetVal.ConditionalReturnParamName = "FileExists";
			vRetVal.ConditionSuccessValue = "true";
			vRetVal.OnSuccess.Service = "GL_Entity_Commands";
			vRetVal.OnSuccess.Command = sSuccessCommand;
			vRetVal.OnSuccess.InputParamNames.Add( sTableName );
			vRetVal.OnSuccess.ReturnParams.Add( sTableName );

			return vRetVal;
		}

		/// <summary>
		/// Returns an IAgent that calls the first GL command when the master GLM file exists
		/// and the second GL command otherwise, passing the GL data set in and out.
		/// </summary>
		/// <param name="sGLMCommand">the GL command to execute when the GLM file exists</param>
		/// <param name="sConfigCommand">the GL command to execute when the GLM file does not exist</param>
		/// <returns>IAgent</returns>
		private static IAgent GLMConditionalAgentBuilder(string sGLMCommand, string sConfigCommand)
		{
			// Both branches send GLData in and take GLData back, so every command picked through
			// here must read and write that data set. Example: GetCompaniesAgent yields FileExists
			// on master with GLM; "true" runs GetGLCompanies_FromGLM, any other answer runs
			// GetGLCompanies_FromConfig.
			ConditionalServiceCallerAgent vRetVal = new ConditionalServiceCallerAgent();
			vRetVal.Service = "DataFolderConfigurationService";
			vRetVal.Command = "FileExists";
			vRetVal.InputParams.Add( "@filename", "master" );
			vRetVal.InputParams.Add( "@extension", "GLM" );
			vRetVal.ConditionalReturnParamName = "FileExists";
			vRetVal.ConditionSuccessValue = "true";
			vRetVal.OnSuccess.Service = "GL_Entity_Commands";
			vRetVal.OnSuccess.Command = sGLMCommand;
			vRetVal.OnSuccess.InputParamNames.Add( "GLData" );
			vRetVal.OnSuccess.ReturnParams.Add( "GLData" );
			vRetVal.OnFailure.Service = "GL_Entity_Commands";
			vRetVal.OnFailure.Command = sConfigCommand;
			vRetVal.OnFailure.InputParamNames.Add( "GLData" );
			vRetVal.OnFailure.ReturnParams.Add( "GLData" );

			return vRetVal;
		}

		/// <summary>
		/// Returns a hash table mapping field names in the DefaultGLAccounts row to column names in the pertinent chart of accounts table
		/// </summary>
		private static System.Collections.Hashtable GLAccountMap
		{
			get
			{
				// A new table is built on each read, so a consumer that changes its copy does not
				// affect later reads. It holds one entry, GLRetainedEarnings to REACCT.
				System.Collections.Hashtable vRetVal = new System.Collections.Hashtable();
				vRetVal["GLRetainedEarnings"] = "REACCT";

				return vRetVal;
			}
		}
		#endregion Helper methods
	
	}
}
