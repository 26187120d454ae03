// Stand-in for the TestStand engine's interop: the option, value type and step group enumerations
// the project passes.
namespace NationalInstruments.TestStand.Interop.API
{
    public enum PropertyOptions
    {
        PropOption_NoOptions = 0,
        PropOption_InsertIfMissing = 0x1,
        PropOption_CaseInsensitive = 0x1000,
        PropOption_CaseInsensitiveLookup = 0x1000,
    }

    public enum PropertyValueTypes
    {
        PropValType_Number,
        PropValType_String,
        PropValType_Boolean,
        PropValType_Container,
    }

    public enum StepGroups
    {
        StepGroup_Setup,
        StepGroup_Main,
        StepGroup_Cleanup,
    }
}
