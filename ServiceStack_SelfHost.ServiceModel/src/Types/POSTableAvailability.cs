/*
 * Reads POS table occupancy and reservation state through the SQL query below into string
 * properties.
 */
using System.ComponentModel.DataAnnotations.Schema;
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class POSTableAvailability
    {
        /// <summary>
        /// Left joins keep each AcPosTable row; IsAvailable is 'Y' unless a line of an AcCSM
        /// document with STATUS 'O' and non-empty table numbers names its Code. With no
        /// reservation, Arrive is NULL, and NULL &lt;&gt; 'Y' is not true, so ISReserved is 'N'.
        /// </summary>
        public const string select_PosTableStatus_Query = @"
SELECT pt.Section
	,pt.Code
	,AcCSM.DocumentNo
	,AcCSM.Pax
	,AcCSM.CreateDate
	,csmd.TableNo AS ChildTableNo
	,AcCSM.TableNo AS MasterTableNo
	,CASE 
		WHEN ISNULL(csmd.DocumentNo, '') = ''
			THEN 'Y'
		ELSE 'N'
		END AS IsAvailable
	,CASE 
		WHEN res.Arrive <> 'Y'
			THEN 'Y'
		ELSE 'N'
		END AS ISReserved
FROM AcPosTable PT
LEFT JOIN AcPosReservation res ON PT.Code = res.TableNo
LEFT JOIN (
	SELECT DISTINCT csd.DocumentNo
		,csd.TableNo
	FROM AcCSD csd
	LEFT JOIN AcCSM csm ON csm.DocumentNo = csd.DocumentNo
	WHERE csm.STATUS = 'O'
		AND csm.TableNo <> ''
		AND csd.TableNo <> ''
	) AS csmd ON csmd.TableNo = PT.Code
LEFT JOIN AcCSM ON csmd.DocumentNo = AcCSM.DocumentNo
";
        public string Section { get; set; }
        public string Code { get; set; }
        public string DocumentNo { get; set; }
        public string Pax { get; set; }
        public string CreateDate { get; set; }
        public string ChildTableNo { get; set; }
        public string MasterTableNo { get; set; }        
        public string IsAvailable { get; set; }

        public bool GetIsAvailable()
        {
            // True only for the exact string 'Y'; null or 'N' give false.
            return IsAvailable == "Y";
        }

        public string IsReserved { get; set; }

    }

}
