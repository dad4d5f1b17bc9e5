/*
 * Supplies the length checks that the cash-sale request validator calls for addresses and remarks;
 * each returns true when the text is acceptable.
 */
using System;

namespace ServiceStack_SelfHost.ServiceModel.Validators
{
    public class Order_MasterValidator : IOrder_MasterValidator
    {
        /// <summary>
        /// Null and empty pass; only text over 100 characters fails, so 100 is the largest accepted
        /// length.
        /// </summary>
        public bool AddessLengthLimit(string add)
        {
            if(add == null || add == String.Empty)
            {
                return true;
            }

            if(add != null)
            {
                if(add.Length > 100)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike the other checks, null fails here, and the limit is 10 characters.
        /// </summary>
        public bool CreateByLengthLimit(string CreateBy)
        {
            if(CreateBy == null)
            {
                return false;
            }

            if(CreateBy.Length > 10)
            {
                return false;
            }

            return true;
        }

        public bool RemarkLengthLimit(string remark)
        {
            if (remark != null && remark.Length >100)
            {
                return false;
            }
            return true;
        }
    }
}
