using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Validators;

namespace ServiceStack_SelfHost.ServiceModel.Validators
{
    /// <summary>
    /// Stateless length checks shared through IOrder_MasterValidator.
    /// </summary>
    public class Order_MasterValidator : IOrder_MasterValidator
    {
        /// <summary>
        /// Parameter: Address
        /// To check the length of the address is above the limit or not
        /// Return: boolean
        /// </summary>
        public bool AddessLengthLimit(string add)
        {

            // Null and empty addresses are allowed. The limit is inclusive: 100 characters pass
            // and 101 fail.
            if (add == null || add == string.Empty)
            {
                return true;
            }
            else if (add != null && add.Length > 100)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parameter: CreateBy
        /// To check the length CreateBy is below the limit or not
        /// Return: boolean
        /// </summary>
        public bool  CreateByLengthLimit(string CreateBy)
        {
            // Unlike the other checks, a null CreateBy fails. At most 10 characters are allowed.
            if (CreateBy != null && CreateBy.Length <= 10)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Parameter: remark
        /// To check the length of the remark is above the limit or not
        /// Return: boolean
        /// </summary>
        public bool RemarkLengthLimit(string remark)
        {
            // Null passes. The limit is inclusive, so 100 characters pass and 101 fail.
            if (remark == null || remark.Length <= 100)
            {
                return true;
            }
            return false;
        }
    }
}
