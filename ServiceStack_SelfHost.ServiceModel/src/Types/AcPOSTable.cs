/*
 * Lays out a POS table with its seat limit, flags, image, and int position and size.
 */
using System.ComponentModel.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcPOSTable
    {
        /// <summary>
        /// Section and Code both carry [Key] from System.ComponentModel.DataAnnotations and
        /// together name a table; the table-status query matches on Code alone.
        /// </summary>
        [Key]
        public string Section { get; set; }

        [Key]
        public string Code { get; set; }
        public int Position { get; set; }
        public string IsSplit { get; set; }
        public string TerminalHold { get; set; }
        public int MaximumPax { get; set; }
        public string Smoking { get; set; }
        public string Private { get; set; }
        public string ImageId { get; set; }
        public int Positionx { get; set; }
        public int PositionY { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
    }
}
