/*
 * Four int-backed enumerations name constants for selection options, member kinds, direction and
 * search outcomes, and hold no state or logic.
 */
namespace UiPath {
    
    
    public enum __MIDL___MIDL_itf_UiPath_0000_0000_0002 : int {
        
        UiSelectionNone = 0,
        
        UiSelectionAllowAltTab = 1,
        
        UiSelectionAllowCtrlTab = 2,
    }
}
namespace UiPath {
    
    
    /// <summary>
    /// Values are distinct bits 1, 2 and 4, so OR-ing AIM_FUNC with AIM_PROPGET gives 3, which no
    /// single member uses.
    /// </summary>
    public enum __MIDL___MIDL_itf_UiPath_0000_0000_0003 : int {
        
        AIM_FUNC = 1,
        
        AIM_PROPGET = 2,
        
        AIM_PROPPUT = 4,
    }
}
namespace UiPath {
    
    
    public enum __MIDL___MIDL_itf_UiPath_0000_0000_0004 : int {
        
        DNAD_IN = 0,
        
        DNAD_OUT = 1,
        
        DNAD_IN_OUT = 2,
    }
}
namespace UiPath {
    
    
    /// <summary>
    /// Zero means success, and each nonzero value names a distinct failure or a cancellation.
    /// </summary>
    public enum __MIDL___MIDL_itf_UiPath_0000_0000_0005 : int {

        UI_SEARCH_SUCCESS = 0,

        UI_SEARCH_INVALID_PARAMS = 1,

        UI_SEARCH_CANNOT_ACCESS_TARGET_APP = 2,

        UI_SEARCH_START_ELEMENT_HAS_BECOME_INVALID = 3,

        UI_SEARCH_CANCELED = 4,

        UI_SEARCH_ELEMENT_NOT_FOUND = 5,
    }
}
