/*
 * Describes one line of an order: the item, identified chiefly by a barcode that must exist in the
 * POS database, its quantity and price, the amounts derived from them, and any modifiers attached
 * to it. Nothing here computes the amounts; the caller supplies each one, and the descriptions
 * give how they relate.
 */
using ServiceStack;

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    public class Order_Product
    {
        public string StockId { get; set; }
        public string UomId { get; set; }

        [ApiMember(IsRequired = true, Description = "Barcode value must be presented in the POS database for the request to be accepted.")]
        public string BarCode { get; set; }
        public string ProductId { get; set; }
        [ApiMember(IsRequired = true, Description = "Description of the item.", DataType = "NTEXT")]
        public string Description { get; set; }

        [ApiMember(Description = "Quantity of the item.", DataType = "DECIMAL(18,4)")]
        public float Qty { get; set; }

        [ApiMember(Description = "Price of the item.", DataType = "DECIMAL(18,2)")]
        public float Price { get; set; }

        /// <summary>
        /// Example per the descriptions: Qty 2 at Price 5.50 gives ItemAmount 11.00, and a Discount
        /// of 1.00 then gives ItemTotal 10.00.
        /// </summary>
        [ApiMember(Description = "ItemAmount = Qty x Price", DataType = "DECIMAL(18,2)")]
        public float ItemAmount { get; set; }

        [ApiMember(Description = "Discount Amount of the item.", DataType = "DECIMAL(18,2)")]
        public float Discount { get; set; }

        [ApiMember(Description = "Net amount = ItemAmount - Discount")]
        public float ItemTotal { get; set; }

        [ApiMember(Description = "ItemTotal = Net Amount * Tax", DataType = "DECIMAL(18,2)")]
        public float ItemTotalWGST { get; set; }
        public float FinalAmount { get; set; }
        [ApiMember(Description = "Modifier of the item.", DataType = "ProductModifier")]
        public ProductModifier[] Product_Modifier { get; set; }

        /// <summary>
        /// An add-on to the line with its own barcode, price and discount, and a whole-number
        /// quantity, unlike the line's float Qty.
        /// </summary>
        public class ProductModifier
        {
            public string Name { get; set; }

            public string Barcode { get; set; }

            public float Price { get; set; }

            public float Discount { get; set; }

            public int Quantity { get; set; }
        }
    }
}
