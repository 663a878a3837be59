/*
 * Holds the resource builder's error codes as four-digit strings, so leading zeros such as "0004"
 * are kept. General codes sit at the top level. Import, file, bindings and credential codes use
 * the 1000 series. Nested classes group codes by area: Resources uses 2xxx, Solutions 3xxx,
 * Metadata 5xxx and Overwrites 6xxx. Every value in the class is distinct, so a code maps back to
 * one constant. These are const fields, so compilers copy the values into code that uses them, and
 * changing a value means rebuilding those callers.
 */
namespace UiPath.ResourceBuilder.Exceptions;

public static class ErrorCodes
{
    public const string UnknownException = "0000";
    
    public const string AuthorizationException = "0004";

    public const string ResourceNotFound = "1000";

    public const string FolderNotFound = "1001";
    
    public const string ResourcesNotFound = "1002";

    public const string ResourceLinkRemovedFromSource = "1003";
    
    public const string UnknownImportException = "1004";
    
    public const string ImportCancelled = "1005";
    
    public const string InvalidBindings = "1006";
    
    public const string DownloadFileFromUrlError = "1007";
    
    public const string FileNotFound = "1008";
    
    public const string FileWasNotSaved = "1009";
    
    public const string BindingsFileNotFound = "1010";
    
    public const string BindingsResourceCannotBeOverridden = "1011";
    
    public const string BindingsResourceNotFound = "1012";
    
    /// <summary>
    /// 1013 and 1014 cover an empty access token or resource URL, the two string results an access
    /// provider hands back.
    /// </summary>
    public const string NullOrEmptyAccessToken = "1013";
    
    public const string NullOrEmptyResourceUrl = "1014";
    
    /// <summary>
    /// Callers reach these as ErrorCodes.Metadata.ResourceMetadataNotFound, so the same wording can
    /// appear in several areas without clashing.
    /// </summary>
    public static class Metadata
    {
        public const string ResourceMetadataNotFound = "5001";
    }

    public static class Overwrites
    {
        public const string ResourceKeyNotFound = "6001";
        
        public const string DebugOverwritesNotFound = "6002";
        
        public const string InvalidOverwrites = "6003";
    }

    /// <summary>
    /// This class comes after Metadata and Overwrites but has lower numbers, so the order in the
    /// file does not follow the codes.
    /// </summary>
    public static class Resources
    {
        public const string InvalidApiVersion = "2001";
        
        public const string InvalidName = "2002";
        
        public const string DuplicateProperties = "2003";
        
        public const string DuplicateResourceName = "2004";
        
        public const string PropertyIsRequired = "2005";
        
        public const string ChoiceTypeMissingOrInvalid = "2006";
        
        public const string InvalidPropertyType = "2007";
        
        public const string InvalidEnumValue = "2008";
        
        public const string InvalidChoiceValue = "2009";
        
        public const string RegularExpressionDoesNotMatch = "2010";
        
        public const string InvalidMultiselectValue = "2011";
        
        public const string ValueOutOfRange = "2012";
        
        public const string DeletingHiddenResourceIsNotAllowed = "2013";
        
        public const string InvalidResourceMetadataIdentifier = "2014";

        public const string DeletingProjectArtefactResourceIsNotAllowed = "2015";

        public const string ResourceMetadataDoesntRequireToSaveFile = "2016";
        
        public const string ResourceHasNoFile = "2017";
        
        public const string InvalidResourceType = "2018";
        
        public const string DeletingResourceThatIsReferencedByOtherResourcesIsNotAllowed = "2019";
    }
    
    public static class Solutions
    {
        public const string SolutionDefinitionNotFound = "3001";
        public const string ConfigurationNotFound = "3002";
    }
}
