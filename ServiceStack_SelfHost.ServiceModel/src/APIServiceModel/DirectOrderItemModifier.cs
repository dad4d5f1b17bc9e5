/*
 * Describes one add-on attached to a DirectOrderDetailItem through its ItemModifier array. It
 * holds a name, barcode, price, quantity, discount and group, all as plain properties that nothing
 * here checks.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    public class DirectOrderItemModifier
    {
        [ApiMember]
        public string Name { set; get; }

        [ApiMember]
        public string Barcode { set; get; }

        [ApiMember]
        public float Price { set; get; }

        [ApiMember]
        public int Quantity { set; get; }

        [ApiMember]
        public float TotalDiscountAfterTax { set; get; }

        [ApiMember]
        public string ModifierGroup { set; get; }

    }
}
