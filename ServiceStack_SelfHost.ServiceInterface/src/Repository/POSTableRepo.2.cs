/*
 * Reads POS table records and works out whether each table is occupied from open documents. Three
 * methods run the same SQL: every POS table is left-joined to its reservation rows and to distinct
 * document and table pairs from AcCSD whose AcCSM master has status 'O' with both table numbers
 * non-empty, then to that document's AcCSM master. IsAvailable is 'Y' when no open document points
 * at the table. IsAcPOSTableAvailable and GetDocumentNoByTableNo filter the query to one code
 * through the @tableNo parameter, while GetPOSTableAvailableList returns every table.
 */
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class POSTableRepo : AbstractRepoWithTransaction
    {
        public POSTableRepo(System.Data.IDbConnection db)
            : base(db)
        {
        }

        /// <summary>
        /// Get all the POS Tables
        /// </summary>
        /// <returns></returns>
        public AcPOSTable[] GetPOSTables()
        {
            // Loads every row into memory; an empty table gives an empty array.
            return _DbContext.Select<AcPOSTable>().ToArray();
        }
        /// <summary>
        /// Gets AcPOSTable record matching the specified table number
        /// </summary>
        /// <param name="tableNo">AcPOSTable.Code</param>
        /// <returns></returns>
        public AcPOSTable GetAcPOSTableByTableNo(string tableNo)
        {
            AcPOSTable acPOSTable = null;
            try
            {
                // FirstOrDefault yields null when no table has this code and the first match when
                // several do.
                acPOSTable = _DbContext.Select<AcPOSTable>((rec) => rec.Code == tableNo).FirstOrDefault();
            }
            catch (InvalidOperationException ex)
            {
                throw new InvalidOperationException("SysTerminalSetting DB table do not contain any record. Unable to get first row of SysTerminalSetting.");
            }

            return acPOSTable;
        }

        /// <summary>
        /// Check if acPOSTable with specified tableNo(Code) exist
        /// </summary>
        /// <param name="tableNo">AcPOSTable.Code</param>
        /// <returns></returns>
        public bool IsAcPOSTableExist(string tableNo)
        {
            // The existence check runs in the database without loading rows, and is true if at
            // least one table has this Code.
            return _DbContext.Exists<AcPOSTable>((rec) => rec.Code == tableNo);
        }

        public bool IsAcPOSTableAvailable(string tableNo)
        {
            _DbContext.From<AcPOSTable>().Join<AcPOSTable, AcCSM>((table, csm) => table.Code == csm.TableNo && csm.TableNo == tableNo && csm.Status.ToUpper() == "O");

            // ISReserved is 'Y' only when a reservation row exists with Arrive other than 'Y'.
            // With no reservation, res.Arrive is NULL, the comparison is not true, and the value
            // is 'N'. A table with several reservations or open documents returns several rows.
            var list = _DbContext.SqlList<POSTableAvailability>(@"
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
 WHERE Code = @tableNo", new { tableNo });

            // No AcPosTable row has this code, so the table is reported as not available.
            if (list.Count < 1)
            {
                return false;
            }

            // Only the first row is checked, through GetIsAvailable on POSTableAvailability.
            return list.First().GetIsAvailable();
        }

        public System.Collections.Generic.IList<POSTableAvailability> GetPOSTableAvailableList()
        {
            // This is the same query without the code filter, ordered by Section and then Code so
            // that tables are grouped by section.
            var availList = _DbContext.SqlList<POSTableAvailability>($@"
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
 ORDER BY pt.Section , pt.Code");

            return availList;
        }


        public string GetDocumentNoByTableNo(string tableNo)
        {
            string result = null;
            var availRec = _DbContext.SqlList<POSTableAvailability>(@"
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
 WHERE Code = @tableNo", new { tableNo }).FirstOrDefault();
            if (availRec != null)
            {
                // DocumentNo is also null for a table with no open document, because the outer
                // joins leave the AcCSM columns empty. An idle table code therefore returns null,
                // just as an unknown code does.
                result = availRec.DocumentNo;
            }
            return result;
        }
    }
}
