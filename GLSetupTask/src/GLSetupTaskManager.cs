/*
 * Opens the GL account, prefix and base account setup screens and tracks the numbers of the master
 * files. OpenFiles zeroes every tracked number and returns the result of OpenGLFiles. Each launch
 * method builds a GLSetupLauncher from the GL master file number and the shared audit flag, then
 * returns 1. CloseFiles closes only the numbers that are still nonzero, so zero means the file is
 * not open.
 */
using Sage.CRE300.AccountingUI.Interfaces;
using Sage.CRE300.GLSetup.Setup;
using System.Data.SqlClient;
using System.Windows.Forms;

internal partial class GLSetupTaskManager : IEndTaskNotifier
{
    private short _taskId;
    /// <summary>
    /// Static, so every instance shares this value; it is only read here, as a nonzero test.
    /// </summary>
    private static short audit_active = 0;

    private int masterJCMFileNum;
    private int masterAPMFileNum;
    private int masterARMFileNum;
    private int masterCMMFileNum;
    private int standardEQSFileNum;
    private int masterGLMFileNum;
    private int masterTXMFileNum;
    private int taxPRXFileNum;
    private int systemPRSFileNum;
    private int masterPJMFileNum;
    
    /// <summary>
    /// Required by interface IEndTaskNotifier.
    /// </summary>
    public bool BeforeEndTask()
    {
        // Always returns true; no check is made before the task ends.
        return true;
    }

    /// <summary>
    /// Launches the GL account setup screen.
    /// </summary>
    private int launchAccountSetup(IEndTaskNotifier ietn)
    {
        // Any nonzero audit_active (for example 5) opens the screen with auditing on.
        // The GL master file number must already be set by OpenFiles. After OpenFiles resets it,
        // it stays 0 until OpenGLFiles assigns it.
        GLSetupLauncher setupLauncher = new GLSetupLauncher(masterGLMFileNum, audit_active != 0, ietn);
        setupLauncher.LaunchAccountSetup();

        return 1;
    }

    /// <summary>
    /// Static and false at start; it is passed unchanged as the second argument of
    /// LaunchPrefixSetup.
    /// </summary>
    static bool usingPrefixRLS = false;

    /// <summary>
    /// Launches the GL prefix setup screen.
    /// </summary>
    private int launchPrefixSetup(IEndTaskNotifier ietn, int glPrefixType)
    {
        GLSetupLauncher setupLauncher = new GLSetupLauncher(masterGLMFileNum, audit_active != 0, ietn);
        // glPrefixType is forwarded as it is, with no range check here.
        setupLauncher.LaunchPrefixSetup(glPrefixType, usingPrefixRLS);

        return 1;
    }

    /// <summary>
    /// Launches the GL base accounts setup screen.
    /// </summary>
    private int launchBaseAccountsSetup(IEndTaskNotifier ietn)
    {
        GLSetupLauncher setupLauncher = new GLSetupLauncher(masterGLMFileNum, audit_active != 0, ietn);
        setupLauncher.LaunchBaseAccountSetup();

        return 1;
    }

    private bool OpenFiles()
    {
        // Zeroing first marks each file as unopened, so CloseFiles skips any number that
        // OpenGLFiles does not assign.
        masterJCMFileNum = 0;
        masterARMFileNum = 0;
        standardEQSFileNum = 0;
        masterTXMFileNum = 0;
        masterGLMFileNum = 0;
        masterCMMFileNum = 0;
        masterAPMFileNum = 0;
        taxPRXFileNum = 0;
        systemPRSFileNum = 0;
        masterPJMFileNum = 0;

        return OpenGLFiles();
    }

    private void CloseFiles()
    {
        // Each number is narrowed to short for xio_cls_file; for example, 40000 would become
        // -25536.
        if (masterJCMFileNum != 0)
        {
            Module1.xio_cls_file((short)masterJCMFileNum);
        }

        if (standardEQSFileNum != 0)
        {
            Module1.xio_cls_file((short)standardEQSFileNum);
        }

        if (masterTXMFileNum != 0)
        {
            Module1.xio_cls_file((short)masterTXMFileNum);
        }

        if (masterARMFileNum != 0)
        {
            Module1.xio_cls_file((short)masterARMFileNum);
        }

        if (masterGLMFileNum != 0)
        {
            Module1.xio_cls_file((short)masterGLMFileNum);
        }

        if (masterCMMFileNum != 0)
        {
            Module1.xio_cls_file((short)masterCMMFileNum);
        }

        if (masterAPMFileNum != 0)
        {
            Module1.xio_cls_file((short)masterAPMFileNum);
        }

        if (taxPRXFileNum != 0)
        {
            Module1.xio_cls_file((short)taxPRXFileNum);
        }

        if (systemPRSFileNum != 0)
        {
            Module1.xio_cls_file((short)systemPRSFileNum);
        }

        if (masterPJMFileNum != 0)
        {
            // Closing does not reset the fields to zero; only OpenFiles clears them.
            Module1.xio_cls_file((short)masterPJMFileNum);
        }
    }
}
