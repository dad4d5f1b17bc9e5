/*
 * Resolves tax codes to rates and rows. GetTaxRateByTaxCode runs raw SQL that prefers a rate from
 * AcTaxEffectiveAs valid today and otherwise falls back to the code's base rate. The other two
 * methods read AcGstTax through OrmLite.
 */
using System;
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcGstTaxRepo : AbstractRepoWithTransaction
    {
        public AcGstTaxRepo(IDbConnection db)
            : base(db)
        {

        }

        /// <summary>
        /// Get TaxRate from taxable taxcode by looking on date. AcTaxEffectiveAs first.
        /// </summary>
        /// <param name="taxCode">taxable taxcode </param>
        /// <returns></returns>
        public float GetTaxRateByTaxCode(string taxCode)
        {
            //Select a record from AcTaxEffectiveAs first
            float decTaxpercent = 0;
            // A null or empty code means no tax, so 0 is returned without querying the database.
            if (string.IsNullOrEmpty(taxCode))
            {
                return 0;
            }
            try
            {
                var dbCmd = _DbContext.CreateCommand();
                // Enlists the command in the transaction OrmLite tracks for this connection, if
                // there is one.
                dbCmd.Transaction = _DbContext.GetTransaction();
                // Example: a base GstTax of 6 and an effective row of 8 covering today gives 8;
                // with no covering row it gives 6. When no AcGSTTax row exists for the code, no
                // row comes back.
                dbCmd.CommandText =
                @"
                Select IsNull(z.TaxPercent,c.GstTax) as GstTax 
                From AcGSTTax c 
	                left outer join AcTaxEffectiveAs z 
		                on z.AcTaxID = @AcTaxID
		                and  z.EffectiveFrom <= GETDATE() 
		                and z.EffectiveTo >= GETDATE() 
	                where c.AcGSTTaxCode = @AcTaxID";
                dbCmd.CommandType = CommandType.Text;
                var param = _DbContext.CreateParam("AcTaxID", (object)taxCode, typeof(string));
                dbCmd.Parameters.Add(param);
                object ItemResult = dbCmd.ExecuteScalar();
                // ExecuteScalar gives null when no row comes back, and that maps to a rate of 0.
                if (ItemResult != null)
                {
                    decTaxpercent = Convert.ToSingle(ItemResult);

                }
                else
                {
                    decTaxpercent = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return decTaxpercent;
        }

        public AcGstTax[] GetAllTaxCode()
        {
            return _DbContext
                .Select<AcGstTax>()
                .ToArray();
        }

        public AcGstTax GetRecordByTaxCode(string taxCode)
        {
            // Both sides are upper-cased, so the code match ignores case.
            return _DbContext
                .Select<AcGstTax>(tax => tax.AcGstTaxCode.ToUpper() == taxCode.ToUpper())
                .FirstOrDefault();
        }

    }
}
