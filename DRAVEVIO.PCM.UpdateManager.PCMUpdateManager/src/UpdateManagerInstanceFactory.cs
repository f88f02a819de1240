/*
 * Chooses the runner for the command line by testing rules in a fixed order, where the first match
 * wins. It returns null for a null array and for a single path-like argument that names a missing
 * file. It also returns null after showing an error box when any check throws.
 */
using System;
using System.IO;
using System.Windows.Forms;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    internal class UpdateManagerInstanceFactory
    {
        public static IRunUpdateManager GetUMInstance(string[] args)
        {
            try
            {
                if (args != null)
                {
                    if (args.Length != 0)
                    {
                        // -e or -Silent anywhere in the list beats every later rule, so "-sl x
                        // -Silent" installs rather than sets.
                        if (Array.IndexOf(args, "-e") >= 0)
                            return new RunUMToActiaveOrInstallMissingConnpacks();
                        else if (Array.IndexOf(args, "-Silent") >= 0)
                            return new RunUMToActiaveOrInstallMissingConnpacks();
                    }

                    if (args.Length == 1 && File.Exists(args[0]))
                        return new RunUMToActiaveOrInstallMissingConnpacks();

                    if (args.Length == 2 && args[0] == "-sl")
                        return new RunUMToSetLatestConnpacks();

                    if (args.Length == 1 && args[0] == "-RunUMAdmin")
                        return new RunUpdateManagerAsAdmin();

                    // For example, a lone report.xml that does not exist has no invalid characters
                    // and has a .xml extension, so it gets an error and null. An empty array falls
                    // through to the no-args runner.
                    if (args.Length == 1 && IsValidPath(args[0]))
                    {
                        if (!System.IO.File.Exists(args[0]))
                        {
                            MessageBox.Show(Dyn_UpdateManagerResource.QATXMLMissing, "PCM Update Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return null;
                        }
                    }
                    return new RunUpdateManagerWithNoArgs();
                }
            }
            catch
            {
                MessageBox.Show(Dyn_UpdateManagerResource.GetUMInstanceError, "PCM Update Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }

        static bool IsValidPath(string path)
        {
            // Invalid characters are tested first, so Path.GetExtension only ever sees strings
            // without them.
            return path.IndexOfAny(Path.GetInvalidPathChars()) == -1 && !string.IsNullOrEmpty(Path.GetExtension(path));
        }
    }
}
