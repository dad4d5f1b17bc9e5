/*
 * Hold-sale print setting: print nothing, every item, or only new items.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
public enum SysSettingHoldPrintEnum
{
    DontPrint = 0,
    PrintHoldSaleAllItem = 1,
    PrintHoldSaleNewItem = 2
}
}
