namespace CRALLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interfaces: each carries the IID of its default interface, adds no members of its
    /// own, and names the class the runtime creates for it.
    /// </summary>
    [ComImport, Guid("27FDBE76-AB38-4E4E-95C1-7CC6031716FD"), CoClass(typeof(ListOfStringsClass))]
    public interface ListOfStrings : IListOfStrings
    {
    }

    [ComImport, Guid("3C900D7E-CBD3-427F-8768-5664D5FC2872"), CoClass(typeof(ListOfStringPairsClass))]
    public interface ListOfStringPairs : IListOfStringPairs
    {
    }

    [ComImport, Guid("83BBD74A-CEF3-4DDA-87A7-3CEA8E4436F9"), CoClass(typeof(ListOfStringBooleanPairsClass))]
    public interface ListOfStringBooleanPairs : IListOfStringBooleanPairs
    {
    }

    [ComImport, Guid("6F651011-B268-4424-8D63-2504ABD8B9C9"), CoClass(typeof(RegistrationInfoListClass))]
    public interface RegistrationInfoList : IRegistrationInfoList
    {
    }

    [ComImport, Guid("2643AE48-7C0C-4DE7-A766-222228543740"), CoClass(typeof(CRresourceLocatorListClass))]
    public interface CRresourceLocatorList : ICRresourceLocatorList
    {
    }

    [ComImport, Guid("D151A668-D56A-4580-AC30-ADE2E5634AB9"), CoClass(typeof(ConfigurationInfoClass))]
    public interface ConfigurationInfo : IConfigurationInfo
    {
    }

    [ComImport, Guid("8F9013D2-EBFE-4751-9D24-0B790E822354"), CoClass(typeof(ErrorInformationClass))]
    public interface ErrorInformation : IErrorInformation
    {
    }

    [ComImport, Guid("8E243C1B-14AD-4F16-ADE0-9BB746AF688A"), CoClass(typeof(CRAbstractionLayerClass))]
    public interface CRAbstractionLayer : ICRAbstractionLayer, _ICRAbstractionLayerEvents_Event
    {
    }

    /// <summary>
    /// Takes the IID of ICRresourceLocator; no class for it is declared, since the locators only
    /// ever come from the core.
    /// </summary>
    [ComImport, Guid("5BC8D1D0-3370-47A2-A33A-B9546A0B1533")]
    public interface CRresourceLocator : ICRresourceLocator
    {
    }

    /// <summary>
    /// The library objects below are only handed on between the core and the adapter, which
    /// calls none of their members; the files don't hold their IIDs.
    /// </summary>
    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, Guid("3215EAB9-D108-423D-9CBC-02BB57531737"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface RegistrationInfo
    {
    }

    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, Guid("63BF9442-053F-40F1-9757-0FCC190202FB"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface SelectionResult
    {
    }

    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, Guid("2E4575DB-8E79-4369-8401-5D92DA983FF3"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface SelectionBasicResult
    {
    }

    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, Guid("0F2B68A5-C4C9-4B6E-9890-0792A168CD98"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface TotalResourceLocation
    {
    }

    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, Guid("01183522-0A4F-4115-ABBD-F962CE8BF1F6"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface RepositoryAddressType
    {
    }

    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, Guid("BC7973A5-A5E5-40F8-AF52-034D76BF0F7A"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface AdapterExceptionExplanation
    {
    }

    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, Guid("C9198016-E811-4CDD-B457-1D694EADBA11"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface ExceptionExplanation
    {
    }

    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, Guid("9A34CBB0-AE91-49DA-B8AA-93B1BA851734"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface OpenByPathResult
    {
    }
}
