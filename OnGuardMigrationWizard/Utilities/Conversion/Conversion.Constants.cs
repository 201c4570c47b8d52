using System.Runtime.CompilerServices;

// The tests reach the internal conversion classes.
[assembly: InternalsVisibleTo("Tests")]

namespace OnGuardMigrationWizard.Utilities.Conversion
{
    internal static partial class Conversion
    {
        // MD5 of the Ddoor.bin the package ships. Placeholder: that hash is not known here, and
        // this one matches no file, so a run needs the hash given with -DD (GetChecksumFromArgs).
        private static readonly byte[] DD_BIN_HASH = new byte[16];

        // MD5 of the NGP.bin the package ships. Placeholder as above: a run needs -NGP.
        private static readonly byte[] NGP_BIN_HASH = new byte[16];

        // truPortal_passwords_plugin_4135048727.lff, uploaded to panels up to PRE_SP1_VER.
        // Placeholder: blank bytes, not the plugin.
        private static readonly byte[] lffBytes = new byte[1024];
    }
}
