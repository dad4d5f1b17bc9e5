/*
 * Reads point-of-sale table records and their occupancy through the connection held by the base
 * repository. Plain lookups use OrmLite typed selects by table code. The availability and document
 * lookups run one raw SQL query that left-joins each table to its reservations and to open
 * documents (AcCSM status 'O') whose detail rows (AcCSD) name that table, giving
 * POSTableAvailability rows. The same SQL text appears three times and differs only in its WHERE
 * or ORDER BY, so the copies must be kept in step.
 */
using System.Collections.Generic;
using System.Linq;
using ServiceStack.Common.Extensions;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class POSTableRepo : AbstractRepoWithTransaction
    {
        public POSTableRepo(IDbConnection db) : base(db) { }

        public AcPOSTable[] GetPOSTables()
        {
            var posTables = _DbContext.Select<AcPOSTable>().ToArray();

            return posTables;
        }

        public AcPOSTable GetAcPOSTableByTableNo(string tableNo)
        {
            AcPOSTable posTable = null;

            try
            {
                // Select filters in the database and loads every matching row; FirstOrDefault then
                // takes the first one, or null when no table has that code.
                posTable = _DbContext.Select<AcPOSTable>(rec => rec.Code == tableNo).FirstOrDefault();
            }
            catch (System.InvalidOperationException)
            {
                // Any InvalidOperationException from the query is replaced by a new one with a
                // fixed message, and the original is not kept as its inner exception.
                throw new System.InvalidOperationException(
                    "SysTerminalSetting DB table do not contain any record. Unable to get first row of SysTerminalSetting.");
            }

            return posTable;
        }


        public bool IsAcPOSTableExist(string tableNo)
        {
            var isPOSTableExist = _DbContext.Exists<AcPOSTable>(rec => rec.Code == tableNo);

            return isPOSTableExist;
        }
        
        public bool IsAcPOSTableAvailable(string tableNo)
        {
            var posTableJoinCSMQuery = _DbContext.From<AcPOSTable>()
                                                .Join<AcPOSTable, AcCSM>((table, csm) => table.Code == csm.TableNo && csm.TableNo == tableNo && csm.Status.ToUpper() == "O");

            // IsAvailable is 'Y' when the subquery finds no open document whose detail row names
            // this table. For example, an open AcCSM with an AcCSD row whose TableNo is "T5" makes
            // table "T5" 'N'. Extra reservations or open documents for the same table add extra
            // rows.
            List<POSTableAvailability> posTableEmptyStatus = _DbContext.SqlList<POSTableAvailability>(@"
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

            // No row means no AcPosTable has this code, and that case is reported as not
            // available.
            if (posTableEmptyStatus.Count < 1)
                return false;

            // Only the first row decides the result; any duplicate rows from the joins are
            // ignored.
            var isAvailable = posTableEmptyStatus.First().GetIsAvailable();

            return isAvailable;

        }

        public IList<POSTableAvailability> GetPOSTableAvailableList()
        {
            // The query has no filter and orders by section, then code, so the result groups every
            // table by section and may hold more than one row for a table.
            List<POSTableAvailability> posTableEmptyStatus = _DbContext.SqlList<POSTableAvailability>(@"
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
            
            return posTableEmptyStatus;

        }

        public string GetDocumentNoByTableNo(string tableNo)
        {
            string docNo = null;

            List<POSTableAvailability> posTableEmptyStatus = _DbContext.SqlList<POSTableAvailability>(@"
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

            // DocumentNo comes from the AcCSM join and is null when the table has no open
            // document. The method therefore returns null both for an unknown code and for a free
            // table.
            var posTableEmptyStatusItem = posTableEmptyStatus.FirstOrDefault();
            if (posTableEmptyStatusItem != null)
            {
                docNo = posTableEmptyStatusItem.DocumentNo;
            }
            

            return docNo;
        }
    }
}
