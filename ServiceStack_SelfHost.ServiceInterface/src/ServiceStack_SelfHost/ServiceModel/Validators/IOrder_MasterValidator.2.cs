/*
 * Declares three length checks, for a CreateBy value, an address and a remark, each returning a
 * bool.
 */
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel.Enum;

namespace ServiceStack_SelfHost.ServiceModel.Validators
{
    public interface IOrder_MasterValidator
    {
        bool CreateByLengthLimit(string CreateBy);
        bool AddessLengthLimit(string add);
        bool RemarkLengthLimit(string remark);
    }
}
