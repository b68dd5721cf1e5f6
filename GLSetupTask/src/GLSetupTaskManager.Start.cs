using System;
using System.IO;

/// <summary>
/// The start of a GL setup task: task 1 is the account setup, tasks 2 to 4 the prefix setup of
/// prefix types 1 to 3, task 5 the base accounts setup.
/// </summary>
internal partial class GLSetupTaskManager
{
    public int StartTask(short taskId)
    {
        _taskId = taskId;
        int result = 0;
        bool opened = OpenFiles();
        try
        {
            if (opened)
            {
                if (_taskId == 1)
                {
                    result = launchAccountSetup(this);
                }
                else if (_taskId >= 2 && _taskId <= 4)
                {
                    result = launchPrefixSetup(this, _taskId - 1);
                }
                else if (_taskId == 5)
                {
                    result = launchBaseAccountsSetup(this);
                }
            }
        }
        finally
        {
            CloseFiles();
        }
        if (!opened)
        {
            throw new InvalidOperationException("Could not open the GL file master.GLM in " + Directory.GetCurrentDirectory() + ".");
        }
        return result;
    }

    /// <summary>Opens master.GLM of the current directory, the data folder.</summary>
    private bool OpenGLFiles()
    {
        masterGLMFileNum = Module1.xio_opn_file(Path.Combine(Directory.GetCurrentDirectory(), "master.GLM"));
        return masterGLMFileNum > 0;
    }
}
