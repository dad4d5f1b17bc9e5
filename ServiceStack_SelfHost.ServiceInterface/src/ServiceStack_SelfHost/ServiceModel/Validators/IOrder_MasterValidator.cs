/*
 * Length checks for create-by, address and remark fields on order masters.
 */
namespace ServiceStack_SelfHost.ServiceModel.Validators
{
 public interface IOrder_MasterValidator
 {
  bool CreateByLengthLimit(string CreateBy);
  bool AddessLengthLimit(string add);

  bool RemarkLengthLimit(string remark);
 }
}
