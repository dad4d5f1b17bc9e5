/*
 * Holds LastNumber for one terminal, document group and document type, all three of which are
 * marked Required, along with a description and who last edited the row and when.
 */
using ServiceStack.DataAnnotations;
using System.Data.SqlTypes;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class sysdocno
    {
        [Required]
        public string Terminal { get; set; }
        [Required]
        public string DocumentGroup { get; set; }
        [Required]
        public string DocumentType { get; set; }
        public string Description { get; set; }
        public string LastNumber { get; set; }
        public string EditBy { get; set; }
        public SqlDateTime EditDate { get; set; }
    }
}
