/*
 * Values sit on separate bits (1, 2, 4), so they combine bitwise.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    public enum ImuConfigure
    {
        TxEnable = 1,
        RxEnable = 2,
        KwTestMode = 4,
    }
}
