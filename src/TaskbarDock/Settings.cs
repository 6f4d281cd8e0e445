/*
 * Exposes the install folder stored under the Local Machine setup key; reads fall back to an empty
 * string, and write errors reach the caller.
 */
using RenvaVex.Common;

namespace TaskbarDock
{
    public static class Settings
    {
        public static string InstallDirectory
        {
            get
            {
                return RegistryUtils.LoadLM(Constants.Registry.Binny_Installation, "InstallDirectory", "");
            }
            set
            {
                RegistryUtils.SaveLM(Constants.Registry.Binny_Installation, "InstallDirectory", value);
            }
        }
    }
}
