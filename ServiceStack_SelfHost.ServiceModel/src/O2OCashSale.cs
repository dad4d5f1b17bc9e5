using Newtonsoft.Json;
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.Helper;
using System.Data;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceModel
{ 
    #region CreateCashSales

    /// <summary>
    /// Request body for creating a cash sale: the order header, its product lines and its total
    /// lines.
    /// </summary>
    public class CreateCashSaleMRequestBody
    {
        public POCO.Order_Master order_master_detail { get; set; }
        public POCO.Order_Product[] order_product { get; set; }
        /// <summary>
        /// Record the payment detail of order.
        /// Possible Codes are:  sub_total, shipping, VoucherCode, incard_point, incard_credit, SST, total, rounding.
        /// Must contain code: sub_total, total.
        /// </summary>
        [ApiMember(Description = "Record the payment detail of order. Possible Codes are:  sub_total, shipping, VoucherCode, incard_point, incard_credit, SST, total, rounding. Must contain code: sub_total, total.")]
        public POCO.Order_Total[] order_total { get; set; }

        /// <summary>
        /// Serializes the whole body, so a null array goes out as JSON null, not as an empty array.
        /// </summary>
        public string GetJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// DocumentNo is the POS document number that later status updates and queries refer to.
    /// </summary>
    public class ROCreateCashSaleMResponse : IHasResponseStatus
    {
        // Summary: The Status of a Service
        public ResponseStatus ResponseStatus { get; set; }
        public bool IsSuccess { get; set; }
        public string DocumentNo { get; set; }
    }

    /// <summary>
    /// Create a SolvaDex O2O cash sale: the order body, its delivery details and its Lalamove default values.
    /// </summary>
    [Tag("O2O Module")]
    public class CreateCashSaleMRequest : IReturn<ROCreateCashSaleMResponse>
    {
        public CreateCashSaleMRequestBody createCashSaleMRequestBody { get; set; }
        public O2ODeliveryInfo o2oDeliveryInfo { get; set; }
        public LalamoveDefaultValues lalamoveDefaultValue { get; set; }
    }

    public class GetSolvaDexOrderStatus
    {
        public string DocumentNo { get; set; }
    }

    public class GetSolvaDexOrderStatusResponse : IHasResponseStatus
    {
        // Summary: The Status of a Service
        public ResponseStatus ResponseStatus { get; set; }
        public string DocumentNo { get; set; }
        public string SolvaDexOrderID { get; set; }
        public string OrderStatus { get; set; }
    }

    #endregion


    #region UpdateCashSales

    /// <summary>
    /// Update Order Status of an MALL Cash Sales/API Direct Order Cash Sales. Require supply of DocumentNo, OrderStatus.
    /// </summary>
    [Tag("O2O Module")]
    [Api("Update order Status of a SolvaDex O2O Cash sales in Touch Series.", BodyParameter = 1, IsRequired = true)]
    [Route("/O2O/CashSale/UpdateCashSaleStatus", "POST")]
    public class UpdateCashSaleMRequest : IReturn<UpdateCashSaleMResponse>
    {
        [ApiMember(Name = "UpdateCashSalesStatusBody", Description = "Update SolvaDex O2O Cash sales order status by DocumentNo", ParameterType = "body", IsRequired = true)]
        public ROUpdateCashSalesStatusBody UpdateCashSalesStatusBody { get; set; }
    }

    /// <summary>
    /// Holds the OrderNo and the status that will be applied to that order.
    /// </summary>
    public class ROUpdateCashSalesStatusBody
    {
        /// <summary>
        /// Document No of the return from API to get the MALL cash sales Orders.
        /// </summary>
        [ApiMember(Description = "Supplied the POS Document No of an order. (return from CreateCashSales)")]
        public string OrderNo { get; set; }

        /// <summary>
        /// Shoppe To Go Payment and Order Status Flow are Defined Here.
        /// </summary>
        [ApiMember(Description = "Possible values: NEW, PROCESSING, ReadyToShip, Shipping, Delivered, UnDelivered, Cancelled")]
        public string OrderStatus
        {
            // The raw setter value is stored, but every read goes through the helper. Callers, and
            // CreateDataTable, therefore see the title-cased form and never the original casing.
            get { return OrderStatusHelper.GetInstance().GetOrderStatusTitleCase(_orderStatus); }
            set
            {
                _orderStatus = value; 
            }
        }
        private string _orderStatus;

        /// <summary>
        /// Builds a one-row table with one column per public property, named after that property,
        /// so adding a property adds a column.
        /// </summary>
        public DataTable CreateDataTable()
        {
            //https://stackoverflow.com/questions/20618133/constructing-a-datatable-from-a-class
            DataTable dataTable = new DataTable();

            // write each property of this object into a new column
            foreach (var prop in this.GetType().GetProperties())
            {
                // Columns are typed from the property type. Both current properties are strings,
                // so a new non-string property brings a column of its own type.
                dataTable.Columns.Add(new DataColumn(prop.Name, prop.PropertyType));
            }
            DataRow row = dataTable.NewRow();
            // A second reflection pass is needed because a row can be created only after all its
            // columns exist.
            foreach (var prop in this.GetType().GetProperties())
            {
                // Reads go through the property getters, so OrderStatus is written already
                // normalised.
                row[prop.Name] = prop.GetValue(this);
            }
            // AcceptChanges marks the row Unchanged instead of Added, so anything that looks only
            // for added rows will skip it.
            dataTable.Rows.Add(row);
            //AcceptChanges https://stackoverflow.com/questions/9654670/what-is-the-practical-use-of-datatable-acceptchanges.
            dataTable.AcceptChanges();
            
            return dataTable;
        }
        
    }

    public class UpdateCashSaleMResponse : IHasResponseStatus
    {
        /// <summary>
        /// ResponseStatus is created up front so that code filling in the response never meets a
        /// null status.
        /// </summary>
        public UpdateCashSaleMResponse() { ResponseStatus = new ResponseStatus(); }
        // Summary: The Status of a Service
        public ResponseStatus ResponseStatus { get; set; }
        public bool IsSuccess { get; set; }
    }

    #endregion


    #region GetO2OCashSaleStatus
    /// <summary>
    /// GET order Status of a MALL Cash Sales/API Direct Cash Sales. Require supply of DocumentNo, OrderStatus.
    /// </summary>
    [Api("GET order Status of a SolvaDex O2O Cash sales in Touch Series.", BodyParameter = 1, IsRequired = true)]
    [Route("/O2O/CashSale/GetCashSaleStatus/{DocumentNo}", "GET")]
    public class GetO2OCashSaleStatusM : IReturn<GetO2OCashSaleStatusMResponse>
    {
        /// <summary>
        /// Document No of the return from API to get the MALL cash sales Orders.
        /// </summary>
        [ApiMember(Description = "Get SolvaDex O2O Cash sales order status by DocumentNo", ParameterType = "Path", IsRequired = true)]
        public string DocumentNo { get; set; }
    }

    /// <summary>
    /// Same constructor rule as UpdateCashSaleMResponse: ResponseStatus is never null on a new
    /// instance.
    /// </summary>
    public class GetO2OCashSaleStatusMResponse : IHasResponseStatus
    {
        public GetO2OCashSaleStatusMResponse() { ResponseStatus = new ResponseStatus(); }

        public string DocumentNo { get; set; }
        public string OrderStatus { get; set; }
        // Summary: The Status of a Service
        public ResponseStatus ResponseStatus { get; set; }
        public bool IsSuccess { get; set; }
    }
    #endregion
}
