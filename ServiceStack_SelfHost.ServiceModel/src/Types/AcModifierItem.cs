/*
 * Three barcode-based shapes for modifiers: AcStkAllFirstModGrp names a barcode's first modifier
 * group, AcModifierItem gives a group's quantity and the group that follows it, and AcModifier
 * lists each option with its price and an IsStk string.
 */
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcStkAllFirstModGrp
    {
        public string Barcode { get; set; }
        public string FirstModifierGroup { get; set; }
    }

    public class AcModifierItem
    {
        public string Barcode { get; set; }
        public string ModifierGroup { get; set; }
        public int ModifierGroupQty { get; set; }
        public string NextModifierGroup { get; set; }                    
    }

    public class AcModifier
    {
        public string ModifierGroup { get; set; } 
        public string Modifier { get; set; }
        public string IsStk { get; set; }
        public float Price { get; set; }
        public string Barcode { get; set; }  
    }
}
