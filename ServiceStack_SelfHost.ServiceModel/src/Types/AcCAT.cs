/*
 * Holds a record with code, description and creator strings, an int Printer1 and a
 * single-character StockDefault.
 */
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcCAT
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public string CreateBy { get; set; }

        public int Printer1 { get; set; }

        public char StockDefault { get; set; }
    }
}
