// Stand-in for DevExpress.Utils (DefaultBoolean, appearance and option objects) and the DevExpress.Skins / DevExpress.LookAndFeel namespaces.
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public class AppearanceObject
    {
        public Font Font { get; set; }
        public Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
    }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class ViewOptions
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndentAsRowStyle { get; set; }
    }
}

// Only imported (smartScreenBase.cs); a type is needed for the namespace to exist in the assembly.
namespace DevExpress.Skins { internal static class Placeholder { } }
namespace DevExpress.LookAndFeel { internal static class Placeholder { } }
