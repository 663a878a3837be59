/*
 * Attaches designer help text to activity classes and to single properties of those classes, using
 * System.ComponentModel.DescriptionAttribute. The file's one static method takes an
 * AttributeTableBuilder and makes a long, flat run of AddCustomAttributes calls. It first gives
 * each activity class one description, then describes properties by name, and ends with a group
 * aimed at shared base types such as Target, ImageTarget and CursorPosition. The builder is the
 * only shared state: each call adds to it, reads nothing back and does not depend on any other
 * call. The attributes reach the designer only after a table is built from the builder and added
 * to the MetadataStore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Core.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using UiPath.Core.Activities.Orchestrator;

namespace UiPath.Core.Activities.Design
{
    public partial class DesignerMetadata : IRegisterMetadata
    {
        /// <summary>
        /// Public and static, so it needs no DesignerMetadata instance and any caller can pass in
        /// its own builder. The builder must not be null: every line uses it, so a null argument
        /// throws NullReferenceException at the first call and nothing is registered. Every class
        /// is named through typeof, so each must be visible to this assembly at compile time.
        /// Deleting or renaming an activity class therefore breaks the build here, not at design
        /// time.
        /// </summary>
        public static void AddDescriptionAttributes(AttributeTableBuilder builder)
        {

            // MouseAndKeyboardComposite

            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), new DescriptionAttribute("Double-clicks a specified UI element. "));
            // This overload takes no member name, so the attribute goes on the class itself rather
            // than on a property. The whole opening group uses this form. The form that adds a
            // property name string starts with the DoubleClickWithBodyFactory block further down.
            builder.AddCustomAttributes(typeof(Click), new DescriptionAttribute("Clicks a specified UI element. "));
            // Text on the class is kept apart from the text later added to the same class's
            // properties. Editing one leaves the other unchanged, so when an activity's behaviour
            // changes, both the class entry and the property entries need checking.
            builder.AddCustomAttributes(typeof(Hover), new DescriptionAttribute("Hovers over a specified UI element. "));
            // TypeSecureText and TypeInto each get their own class description, although later
            // they share several property names (DelayBetweenKeys, ClickBeforeTyping, EmptyField,
            // Activate). Each registration is tied to the type passed with it, so text written for
            // one class never carries over to another.
            builder.AddCustomAttributes(typeof(TypeSecureText), new DescriptionAttribute("Sends a secure string to a UI element. "));
            // The SendHotkey class description here and its property entries further down are
            // separate literals. Changing what the activity sends means editing both places by
            // hand.
            builder.AddCustomAttributes(typeof(SendHotkey), new DescriptionAttribute("Sends keyboard shortcuts to a UI element. "));
            // The string mentions a drop-down list of special keys, but no list is built here.
            // Only text is attached, so if the key set or the editor changes, this sentence stays
            // as it is until someone edits it.
            builder.AddCustomAttributes(typeof(TypeInto), new DescriptionAttribute("Sends keystrokes to a UI element. Special keys are supported and can be selected from the drop-down list. "));

            //UIAutomationNew

            builder.AddCustomAttributes(typeof(Check), new DescriptionAttribute("Selects or clears radio buttons and check boxes. "));
            // SelectItem and SelectMultipleItems carry almost the same wording in two separate
            // literals. A change to the shared sentence about showing the available options has to
            // be made in both.
            builder.AddCustomAttributes(typeof(SelectItem), new DescriptionAttribute("Selects an item from a combo box or list box. After you indicate the element on screen, the list with all the available options is displayed in the activity. "));
            // SelectMultipleItems is registered under its own type. Its MultipleItems and
            // AddToSelection property entries come later, with GetValue's Value entry placed
            // between the SelectItem and SelectMultipleItems blocks.
            builder.AddCustomAttributes(typeof(SelectMultipleItems), new DescriptionAttribute("Selects one or more items from a list box. After you indicate the element on screen, the list with all the available options is displayed in the activity. "));
            // GetValue's class text is here. Its two property entries, Value and ContinueOnError,
            // sit on either side of the SelectMultipleItems block below, so searching for
            // typeof(GetValue) finds all three.
            builder.AddCustomAttributes(typeof(GetValue), new DescriptionAttribute("Extracts a text value from a specified UI element. "));
            // SetValue's class description names the Text attribute of the target element. The
            // property registered for SetValue is also named Text, but that match is by string
            // only and is never checked.
            builder.AddCustomAttributes(typeof(SetValue), new DescriptionAttribute("Enables you to write a string to the Text attribute of a specified UI element. "));
            // Here Activate is a class named through typeof. Later the string "Activate" also
            // appears as a property name on TypeSecureText, SendHotkey and TypeInto. The two are
            // unrelated: typeof names a type, while the string names a member looked up on
            // whatever type is passed with it.
            builder.AddCustomAttributes(typeof(Activate), new DescriptionAttribute("Enables you to activate a specified UI element. "));
            // Highlight's per-property block registers HighlightTime, Color and ContinueOnError.
            // It has no DelayBefore or DelayMS entry, unlike the neighbouring element activities.
            builder.AddCustomAttributes(typeof(Highlight), new DescriptionAttribute("Visually highlights a specified UI element."));
            // SetFocus uses DelayMS in its property block, the same name as Activate and the click
            // activities. Check, SelectItem and SetValue use DelayAfter instead.
            builder.AddCustomAttributes(typeof(SetFocus), new DescriptionAttribute("Sets keyboard focus to a specified UI element. "));

            // The class description is attached to AnchorBase itself, and its AnchorPosition and
            // ContinueOnError entries further down also name AnchorBase. No class derived from it
            // is named anywhere in this method.
            builder.AddCustomAttributes(typeof(AnchorBase), new DescriptionAttribute("A container that searches for a UI element by using other UI elements as anchors. This should be used when a reliable selector is not available. "));
            // FindRelative's class text states when to use it. Its only property entries are
            // RelativeElement and ContinueOnError, registered in the FindRelative block below.
            builder.AddCustomAttributes(typeof(FindRelative), new DescriptionAttribute("Searches for a UI element by using a position relative to a fixed element. This should be used when a reliable selector is not available. "));
            // IndicateOnScreen's property block below registers SelectScreenRegion, HidePreview,
            // SelectedUiElement and ContinueOnError. Those names must match the class's public
            // properties exactly, because the strings are not checked against the type.
            builder.AddCustomAttributes(typeof(IndicateOnScreen), new DescriptionAttribute("Enables the user to select an UI element or region on screen while running the workflow."));
            // UiElementExists gets one property entry, Exists, further down. The same property
            // string "Exists" is also used for TextExists, OCRTextExistsWithBodyFactory and
            // PathExists, each tied to its own type.
            builder.AddCustomAttributes(typeof(UiElementExists), new DescriptionAttribute("Enables you to verify if a UI element exists, even if it is not visible. "));
            // The text says the activity returns a UiElement. The matching property entry is
            // FoundElement, registered later under WaitUiElementAppear. OnUiElementAppear and
            // WaitImageAppear each register a FoundElement of their own.
            builder.AddCustomAttributes(typeof(WaitUiElementAppear), new DescriptionAttribute("Waits for the specified UI element to appear on the screen and returns it as a UiElement variable."));
            // WaitUiElementVanish's property block uses WaitNotVisible and WaitNotActive, the
            // mirror names of WaitVisible and WaitActive on the appear activities. Each pair is
            // registered separately under its own class.
            builder.AddCustomAttributes(typeof(WaitUiElementVanish), new DescriptionAttribute("Waits for the specified UI element to disappear from the screen. "));
            // FindChildren's Filter, Scope and Children properties are described further down. The
            // class text here only names the scope and filter ideas, so renaming either property
            // means editing both places.
            builder.AddCustomAttributes(typeof(FindChildren), new DescriptionAttribute("Retrieves a collection of children UI elements according to a specified scope and filter criteria."));
            // GetAncestor's property entries below are UpLevels, Ancestor and ContinueOnError.
            builder.AddCustomAttributes(typeof(GetAncestor), new DescriptionAttribute("Retrieves an ancestor for a specified UI element. "));
            // ElementScope is one of several container activities given class text in this group,
            // along with OnUiElementAppear, OnUiElementVanish, BrowserScope, WindowScope and
            // OpenBrowser. Being a container is described only in words; nothing here sets a
            // designer layout.
            builder.AddCustomAttributes(typeof(ElementScope), new DescriptionAttribute("A container that enables you to attach to an existing UI element and perform multiple actions within it. "));
            // GetAttribute's class text pairs with the Attribute and Result property entries
            // further down. WaitAttribute and SetWebAttribute also register a property named
            // Attribute, each under its own type.
            builder.AddCustomAttributes(typeof(GetAttribute), new DescriptionAttribute("Retrieves the value of a specified attribute of a UI element. "));
            // SetClippingRegion's later entries describe Direction, Size, Region and Element. The
            // Element text says it cannot be combined with Selector, but this method states that
            // rule and does not enforce it.
            builder.AddCustomAttributes(typeof(SetClippingRegion), new DescriptionAttribute("Sets the clipping region of a UI element. "));
            // The bounding rectangle mentioned here is returned through the Rectangle property,
            // which is described later under GetPosition.
            builder.AddCustomAttributes(typeof(GetPosition), new DescriptionAttribute("Retrieves the bounding rectangle of a specified UI element. "));
            // TakeScreenshot's property block uses the name WaitBefore rather than DelayBefore. A
            // line copied from another activity would need that name changed.
            builder.AddCustomAttributes(typeof(TakeScreenshot), new DescriptionAttribute("Takes a screenshot of a specified UI element."));
            // WaitAttribute gets its own TimeoutMS entry further down, with the same text that the
            // Target base entry at the end of the method carries.
            builder.AddCustomAttributes(typeof(WaitAttribute), new DescriptionAttribute("Waits for the value of a specified UI element attribute to be equal to a string."));
            // OnUiElementAppear and OnUiElementVanish each register a RepeatForever property.
            // Their text differs from the RepeatForever text used for OnImageAppear, OnImageVanish
            // and MonitorEvents.
            builder.AddCustomAttributes(typeof(OnUiElementAppear), new DescriptionAttribute("A container that waits for a UI element to appear and enables you to perform multiple actions within it."));
            // The vanish container's properties, WaitNotVisible, WaitNotActive, ContinueOnError
            // and RepeatForever, are registered in the OnUiElementVanish block below.
            builder.AddCustomAttributes(typeof(OnUiElementVanish), new DescriptionAttribute("A container that enables you to perform one or multiple actions after a specified UI element vanishes. "));

            //UIAutomation

            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), new DescriptionAttribute("Searches for a given string in an indicated UI element and double-clicks it. "));
            // ClickText has no WithBodyFactory suffix, while the double-click text class above
            // does. typeof must name the exact class, so dropping or adding the suffix to match a
            // neighbour would point at a different type or fail to compile.
            builder.AddCustomAttributes(typeof(ClickText), new DescriptionAttribute("Searches for a given string in an indicated UI element and clicks it. "));
            // The class text ends in two spaces. DescriptionAttribute stores the string exactly as
            // given, spaces included.
            builder.AddCustomAttributes(typeof(HoverText), new DescriptionAttribute("Searches for a given string in an indicated UI element and hovers over it.  "));
            // FindText and FindOCRTextWithBodyFactory carry the same sentence in two literals.
            // Their per-property blocks differ, though: FindText describes a UiElement property,
            // while the OCR class describes Element.
            builder.AddCustomAttributes(typeof(FindText), new DescriptionAttribute("Searches for a given string in an UI element, and returns another UI element which has the clipping region set to the screen position of that string. "));
            // GetFullText and GetVisibleText both describe extracting a string with a named
            // scraping method. Their per-property blocks differ: only GetVisibleText registers
            // WordsInfo, Separators and FormattedText.
            builder.AddCustomAttributes(typeof(GetFullText), new DescriptionAttribute("Extracts a string and its information from an indicated UI element using the FullText screen scraping method. This activity can also be automatically generated when performing screen scraping, along with a container. "));
            // GetVisibleText's WordsInfo entry further down has the same text as the one
            // registered for GetOCRTextWithBodyFactory. The two are separate literals tied to
            // separate types.
            builder.AddCustomAttributes(typeof(GetVisibleText), new DescriptionAttribute("Extracts a string and its information from an indicated UI element using the Native screen scraping method. This activity can also be automatically generated when performing screen scraping, along with a container."));
            // TextExists describes Text, Occurrence, FormattedText and Exists further down. Its
            // Occurrence text uses "find" where the click activities use "click".
            builder.AddCustomAttributes(typeof(TextExists), new DescriptionAttribute("Checks if a text is found in a given UI element. "));

            // Each OCR click, hover and double-click class ends its text with the same sentence
            // about the default engine. It is plain text, so a change to the default engine
            // elsewhere leaves every copy out of date until edited.
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), new DescriptionAttribute("Searches for a given string in an indicated UI element using OCR technology and clicks it. By default, the Google OCR engine is used. "));
            // HoverOCRTextWithBodyFactory registers no ClickType, MouseButton or KeyModifiers in
            // its property block. Those appear only on the click and double-click OCR classes.
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), new DescriptionAttribute("Searches for a given string in an indicated UI element using OCR technology and hovers over it. By default, the Google OCR engine is used. "));
            // The double-click OCR class's ClickType entry further down names double-click as the
            // default, while the single-click OCR class names single click. Each string has to
            // match its own activity's default, which this method never reads.
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), new DescriptionAttribute("Searches for a given string in an indicated UI element using OCR technology and double-clicks it. By default, the Google OCR engine is used. "));
            // GetOCRTextWithBodyFactory's property block lists Text, WordsInfo and
            // ContinueOnError. The class text's remark about automatic generation is description
            // only.
            builder.AddCustomAttributes(typeof(GetOCRTextWithBodyFactory), new DescriptionAttribute("Extracts a string and its information from an indicated UI element using the OCR screen scraping method. This activity can also be automatically generated when performing screen scraping, along with a container. By default, the Google OCR engine is used."));
            // This shares its wording with FindText above. Editing one literal does not change the
            // other.
            builder.AddCustomAttributes(typeof(FindOCRTextWithBodyFactory), new DescriptionAttribute("Searches for a given string in an UI element, and returns another UI element which has the clipping region set to the screen position of that string. "));
            // Each OCR engine class lists the other OCR activities by their display names, such as
            // "Click OCR Text". These are free-text words, not references, so renaming an
            // activity's display name leaves them unchanged.
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), new DescriptionAttribute("Extracts a string and its information from an indicated UI element using the MODI Microsoft Cloud OCR engine. It can be used with other OCR activities (Click OCR Text, Hover OCR Text, Double Click OCR Text, Get OCR Text, Find OCR Text Position). "));
            // GoogleCloudOCR's property block further down mirrors MicrosoftCloudOCR's seven
            // entries name for name. Both hold an ApiKey, which is entered as a property value,
            // and this method stores no key.
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), new DescriptionAttribute("Extracts a string and its information from an indicated UI element using the Google Cloud OCR engine. It can be used with other OCR activities (Click OCR Text, Hover OCR Text, Double Click OCR Text, Get OCR Text, Find OCR Text Position). "));
            builder.AddCustomAttributes(typeof(AbbyyOCR), new DescriptionAttribute(""));
            // AbbyyCloudOCR's property block adds ApplicationID, Password and ServerUrl, which no
            // other OCR engine class here registers. These are entered as property values by the
            // user; this method holds none of them.
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), new DescriptionAttribute("Extracts a string and its information from an indicated UI element using the Abbyy Cloud OCR engine. It can be used with other OCR activities (Click OCR Text, Hover OCR Text, Double Click OCR Text, Get OCR Text, Find OCR Text Position). "));
            // GoogleOCR is the only engine class here that registers AllowedCharacters,
            // DeniedCharacters and Invert.
            builder.AddCustomAttributes(typeof(GoogleOCR), new DescriptionAttribute("Extracts a string and its information from an indicated UI element using Tesseract OCR Engine. It can be used with other OCR activities (Click OCR Text, Hover OCR Text, Double Click OCR Text, Get OCR Text, Find OCR Text Position). "));
            // MicrosoftOCR's property block is the same as GoogleOCR's without the three character
            // and colour entries, and it keeps the Profile entry.
            builder.AddCustomAttributes(typeof(MicrosoftOCR), new DescriptionAttribute("Extracts a string and its information from an indicated UI element using MODI OCR Engine. It can be used with other OCR activities (Click OCR Text, Hover OCR Text, Double Click OCR Text, Get OCR Text, Find OCR Text Position). "));
            // The OCR text-exists class registers only Text, Occurrence and Exists in its block
            // further down.
            builder.AddCustomAttributes(typeof(OCRTextExistsWithBodyFactory), new DescriptionAttribute("Checks if a text is found in a given UI element by using OCR technology. "));

            //ImageAndScreen

            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), new DescriptionAttribute("Searches for an image inside a UI element and double-clicks it. "));
            // ClickImage's ClickType entry further down has no sentence naming a default, unlike
            // the other click activities.
            builder.AddCustomAttributes(typeof(ClickImage), new DescriptionAttribute("Searches for an image inside a UI element and clicks it.  "));
            // HoverImage registers KeyModifiers in its property block, while the HoverText and
            // HoverOCRTextWithBodyFactory blocks do not.
            builder.AddCustomAttributes(typeof(HoverImage), new DescriptionAttribute("Searches for an image inside a UI element and hovers over it. "));
            // The collection of UI elements mentioned here is exposed through the Matches
            // property, described further down under FindImageMatches.
            builder.AddCustomAttributes(typeof(FindImageMatches), new DescriptionAttribute("Searches for matches for a specific image in a target UI element and returns a collection of UI elements which have the clipping region set to the screen position of the matches. "));
            // ImageFound names its result property Found, while the other existence checks in this
            // file use Exists. The property string has to follow each class's own name.
            builder.AddCustomAttributes(typeof(ImageFound), new DescriptionAttribute("Checks if an image is found within the specified UI element. "));
            // WaitImageAppear registers FoundElement and ContinueOnError. The image itself and the
            // accuracy setting are described once on the ImageTarget base type at the end of the
            // method.
            builder.AddCustomAttributes(typeof(WaitImageAppear), new DescriptionAttribute("Waits for an image to appear in a UI element and returns a UI element with the clipping region set to the found image."));
            // WaitImageVanish gets only a ContinueOnError property entry here.
            builder.AddCustomAttributes(typeof(WaitImageVanish), new DescriptionAttribute("Waits for an image to disappear from a UI element. "));
            // OnImageAppear's RepeatForever text further down states a default of True. That
            // default lives in the activity class; this method only attaches the sentence.
            builder.AddCustomAttributes(typeof(OnImageAppear), new DescriptionAttribute("A container that waits for an image to appear and enables you to perform multiple actions on the found image."));
            // OnImageVanish's property block registers ContinueOnError and RepeatForever.
            builder.AddCustomAttributes(typeof(OnImageVanish), new DescriptionAttribute("A container that waits for an image to disappear and enables you to execute other activities."));
            // LoadImage and SaveImage both register FileName and Image properties, each under its
            // own type with different text.
            builder.AddCustomAttributes(typeof(LoadImage), new DescriptionAttribute("Enables you to load an image from the disk and save it to an Image variable. "));
            // SaveImage's FileName text asks for the full path including the file name. This
            // method does not check paths; it only stores the text.
            builder.AddCustomAttributes(typeof(SaveImage), new DescriptionAttribute("Enables you to save an image to your disk. "));

            //WebRecord

            builder.AddCustomAttributes(typeof(BrowserScope), new DescriptionAttribute("A container that enables you to attach to an already opened browser and perform multiple actions within it. This activity is also automatically generated when using the Web recorder.  "));
            // CloseTab's Browser entry further down says only Browser variables are accepted. That
            // rule is stated in text only and is not enforced by anything here.
            builder.AddCustomAttributes(typeof(CloseTab), new DescriptionAttribute("Closes a browser page. "));
            // The class text tells users to fill in ExtractMetadata, the same name used as a
            // property string in the ExtractData block below. If that property is renamed, both
            // this sentence and the member string have to change.
            builder.AddCustomAttributes(typeof(ExtractData), new DescriptionAttribute("Extracts data from an indicated web page. You can specify what information to extract by providing an XML string in the ExtractMetadata field, in the Properties panel. This can easily be generated with all the properties set by using the Data Scraping wizard."));
            // GoBack, GoForward, GoHome, NavigateTo and RefreshBrowser each register a Browser
            // property of their own. The texts differ slightly but follow the same pattern.
            builder.AddCustomAttributes(typeof(GoBack), new DescriptionAttribute("Goes back in the history list of an indicated browser."));
            // GoForward's property block holds Browser and ContinueOnError.
            builder.AddCustomAttributes(typeof(GoForward), new DescriptionAttribute("Goes forward in the history list of an indicated browser. "));
            // GoHome's property block holds Browser and ContinueOnError.
            builder.AddCustomAttributes(typeof(GoHome), new DescriptionAttribute("Navigates to the current home or start page. "));
            // InjectJsScript's property block describes ScriptCode, InputParameter, ScriptOutput
            // and ContinueOnError. The ScriptCode text allows either inline code or a .js file
            // path, but this method does not tell the two apart.
            builder.AddCustomAttributes(typeof(InjectJsScript), new DescriptionAttribute("Executes JavaScript code in the context of the web page corresponding to a UiElement. "));
            // NavigateTo registers Url and Browser. OpenBrowser also registers a Url property,
            // under its own type with its own text.
            builder.AddCustomAttributes(typeof(NavigateTo), new DescriptionAttribute("Navigates the browser to a given URL. "));
            // OpenBrowser's property block includes Private, NewSession and Hidden, registered
            // nowhere else in this method.
            builder.AddCustomAttributes(typeof(OpenBrowser), new DescriptionAttribute("A container that enables you to open a browser at a specified URL and execute multiple activities within it. "));
            // RefreshBrowser registers Browser and ContinueOnError.
            builder.AddCustomAttributes(typeof(RefreshBrowser), new DescriptionAttribute("Reloads the web page that is currently displayed in the specified browser. "));
            // SetWebAttribute uses DelayBefore and DelayAfter in its property block, the same pair
            // as Check and SetValue.
            builder.AddCustomAttributes(typeof(SetWebAttribute), new DescriptionAttribute("Sets the value of a specified web attribute. "));

            // WindowsApp

            builder.AddCustomAttributes(typeof(WindowScope), new DescriptionAttribute("A container that enables you to attach to an already opened window and perform multiple actions within it. This activity is also automatically generated when using the Desktop recorder.  "));
            // CloseWindow names its window property UseWindow, while the other window activities
            // use Window. The property string has to follow the class.
            builder.AddCustomAttributes(typeof(CloseWindow), new DescriptionAttribute("Closes the indicated window. "));
            // The text says GetActiveWindow lets you act inside the window. Its only property
            // entries are ApplicationWindow and ContinueOnError.
            builder.AddCustomAttributes(typeof(GetActiveWindow), new DescriptionAttribute("Retrieves the current active Window and enables you to perform multiple actions within it. "));
            // HideWindow, MaximizeWindow, MinimizeWindow, RestoreWindow and ShowWindow each
            // register Window and ContinueOnError.
            builder.AddCustomAttributes(typeof(HideWindow), new DescriptionAttribute("Hides the indicated window. This makes the window completely invisible.  "));
            builder.AddCustomAttributes(typeof(MaximizeWindow), new DescriptionAttribute("Maximizes the indicated window. "));
            builder.AddCustomAttributes(typeof(MinimizeWindow), new DescriptionAttribute("Minimizes the indicated window. "));
            // MoveWindow's property block describes X, Y, Width and Height as taking positive or
            // negative integers. This method checks no range; it only attaches that wording.
            builder.AddCustomAttributes(typeof(MoveWindow), new DescriptionAttribute("Changes the position and dimensions of the indicated window."));
            builder.AddCustomAttributes(typeof(RestoreWindow), new DescriptionAttribute("Restores a specified window to its original size and position. "));
            builder.AddCustomAttributes(typeof(ShowWindow), new DescriptionAttribute("Displays and activates the specified window. "));

            // Every trigger description ends by saying it works only inside Monitor Events. That
            // restriction is stated in text only; nothing in this method enforces where a trigger
            // may be placed.
            builder.AddCustomAttributes(typeof(ClickTrigger), new DescriptionAttribute("Monitors click events on a specified UI element. Can only be used inside a Monitor Events activity. "));
            // KeyPressTrigger's property block mirrors ClickTrigger's, with Key in place of
            // MouseButton and ClippingRegion.
            builder.AddCustomAttributes(typeof(KeyPressTrigger), new DescriptionAttribute("Monitors keyboard events on a specified UI element. Can only be used inside a Monitor Events activity. "));
            // ClickImageTrigger registers MouseButton, ClippingRegion, Selector, EventType,
            // BlockEvent and KeyModifiers. It has no IncludeChildren entry, unlike ClickTrigger
            // and KeyPressTrigger.
            builder.AddCustomAttributes(typeof(ClickImageTrigger), new DescriptionAttribute("Monitors the Image defined by the target UI element for mouse input.  Can only be used inside a Monitor Events activity. "));
            // SystemTrigger registers TriggerInput and EventMode. The TriggerInput text says both
            // Mouse and Keyboard can be chosen together.
            builder.AddCustomAttributes(typeof(SystemTrigger), new DescriptionAttribute("Monitors a specified system-wide key and/or mouse event. Can only be used inside a Monitor Events activity. "));
            // HotkeyTrigger registers Key, EventMode, KeyModifiers and UseWindowsHotKey.
            builder.AddCustomAttributes(typeof(HotkeyTrigger), new DescriptionAttribute("Monitors a specified system-wide key event.  Can only be used inside a Monitor Events activity. "));
            // MouseTrigger's property block further down has no heading comment of its own and
            // follows straight after the HotkeyTrigger entries.
            builder.AddCustomAttributes(typeof(MouseTrigger), new DescriptionAttribute("Monitors a specified mouse-key combination system-wide event.  Can only be used inside a Monitor Events activity. "));

            // The open generic definition GetEventInfo<> is registered with its type parameter
            // unbound; no closed form is named anywhere in this method. Writing GetEventInfo<> is
            // needed because a generic type cannot be named in typeof without either type
            // arguments or the empty angle brackets.
            builder.AddCustomAttributes(typeof(GetEventInfo<>), new DescriptionAttribute("Enables you to extract different types of information related to a trigger. Can only be used inside a Monitor Events activity. For example, if you monitor system-wide mouse actions, you can extract the UI elements the user interacts with."));
            // MonitorEvents registers RepeatForever and ContinueOnError in its property block. Its
            // RepeatForever text states a default of True.
            builder.AddCustomAttributes(typeof(MonitorEvents), new DescriptionAttribute("Listens to multiple activities (also known as triggers) and, when triggered, executes the activities specified in the Event Handler container. "));
            // The text lists the trigger activities GetSourceElement works with, by display name.
            // That list is free text and is not tied to the trigger classes above.
            builder.AddCustomAttributes(typeof(GetSourceElement), new DescriptionAttribute("Extracts the UI element on which the action of a trigger was performed. Supports only UiElement variables and the following activities: Key Press Trigger, Click Image Trigger, Click Trigger. Can only be used inside a Monitor Events activity. "));
            // ReplayUserEvent's text names the supported triggers by class name, not by display
            // name. It gets no property entries in this method.
            builder.AddCustomAttributes(typeof(ReplayUserEvent), new DescriptionAttribute("Replays the user event that was triggered. Works only with the following activities: KeyPressTrigger, ClickImageTrigger, ClickTrigger, and only if the event is monitored synchronous. Can only be used inside a Monitor Events activity. "));

            //VB - File

            builder.AddCustomAttributes(typeof(AppendLine), new DescriptionAttribute("Appends the specified string to a file, creating the file if it does not already exist."));
            // CopyFile and MoveFile both register Path, Destination, Overwrite and
            // ContinueOnError. The two Overwrite texts are word for word the same.
            builder.AddCustomAttributes(typeof(CopyFile), new DescriptionAttribute("Copies a file from a specified location to another. "));
            // CreateDirectory registers Path and ContinueOnError.
            builder.AddCustomAttributes(typeof(CreateDirectory), new DescriptionAttribute("Creates a directory in the specified location. "));
            // CreateFile registers Path, Name and ContinueOnError.
            builder.AddCustomAttributes(typeof(CreateFile), new DescriptionAttribute("Creates a file in the specified location."));
            // Short names such as Delete, Replace, Matches and MessageBox resolve through the
            // using directives at the top. Adding a using that brings in another type of the same
            // name would make the typeof ambiguous and stop the build.
            builder.AddCustomAttributes(typeof(Delete), new DescriptionAttribute("Deletes the file or folder in the specified location."));

            // FileChangeTrigger is listed with the file activities, away from the other triggers.
            // Its property block holds Path, FileName, NotifyFilters, ChangeType and
            // IncludeSubdirectories.
            builder.AddCustomAttributes(typeof(FileChangeTrigger), new DescriptionAttribute("Monitors changes on a specified file or folder. Can only be used inside a Monitor Events activity. "));
            // MoveFile's Path text covers both files and directories, while CopyFile's covers
            // files only.
            builder.AddCustomAttributes(typeof(MoveFile), new DescriptionAttribute("Moves a file from a specified location to another. "));
            // PathExists registers Path, PathType and Exists.
            builder.AddCustomAttributes(typeof(PathExists), new DescriptionAttribute("Checks if the specified path exists. The path can represent a file path or a directory path."));
            // ReadTextFile registers FileName and Content.
            builder.AddCustomAttributes(typeof(ReadTextFile), new DescriptionAttribute("Reads all characters from a specified file."));
            // WriteTextFile registers FileName and Text.
            builder.AddCustomAttributes(typeof(WriteTextFile), new DescriptionAttribute("Writes the specified text into a file. The pre-existing text is overwritten."));

            //VB - Clipboard

            builder.AddCustomAttributes(typeof(GetFromClipboard), new DescriptionAttribute("Retrieves data from the clipboard. "));
            // SetToClipboard registers Text and ContinueOnError.
            builder.AddCustomAttributes(typeof(SetToClipboard), new DescriptionAttribute("Places a specified text on the clipboard. "));
            // CopySelectedText registers SendWindowMessages, Result, TimeoutMS and
            // ContinueOnError. Its Result text is the same as GetFromClipboard's.
            builder.AddCustomAttributes(typeof(CopySelectedText), new DescriptionAttribute("Gets the selected text using Clipboard functionality."));

            // CloseApplication gets only a ContinueOnError property entry in this method.
            builder.AddCustomAttributes(typeof(CloseApplication), new DescriptionAttribute("Closes the application corresponding to a specified UI element. "));
            // OpenApplication's property block includes Selector, FileName, Arguments, TimeoutMS,
            // ApplicationWindow, WorkingDirectory and ContinueOnError.
            builder.AddCustomAttributes(typeof(OpenApplication), new DescriptionAttribute("A container that launches a specified application and perform multiple actions within it. Optionally, it can pass a list of arguments to the application. "));
            // StartProcess shares the FileName, Arguments and WorkingDirectory texts with
            // OpenApplication, as separate literals.
            builder.AddCustomAttributes(typeof(StartProcess), new DescriptionAttribute("Launches a specified application and can optionally pass a list of arguments to it. "));
            // GetProcesses registers Processes and ContinueOnError.
            builder.AddCustomAttributes(typeof(GetProcesses), new DescriptionAttribute("Gets the list of all running processes."));
            // KillProcess registers both ProcessName and Process. Its texts do not say which one
            // wins if both are set.
            builder.AddCustomAttributes(typeof(KillProcess), new DescriptionAttribute("Terminates a specified process."));

            //VB - Runtime

            builder.AddCustomAttributes(typeof(GetPassword), new DescriptionAttribute("Encrypts a password by associating it with the current user. Only workflows running under the current user context can decrypt the password. "));

            //VB - System

            builder.AddCustomAttributes(typeof(Beep), new DescriptionAttribute("Generates a simple tone on the speaker."));
            // GetEnvironmentFolder registers SpecialFolder and FolderPath.
            builder.AddCustomAttributes(typeof(GetEnvironmentFolder), new DescriptionAttribute("Gets the path to the specified system special folder."));
            // GetEnvironmentVariable registers Variable and VariableValue.
            builder.AddCustomAttributes(typeof(GetEnvironmentVariable), new DescriptionAttribute("Gets the contents of the specified environment variable."));
            // InvokePowerShell<> is registered as an open generic, and its property entries
            // further down use the same open form, including a TypeArgument entry.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), new DescriptionAttribute("Executes a PowerShell command with specified input parameters."));

            //VB - UserInteraction

            builder.AddCustomAttributes(typeof(Callout), new DescriptionAttribute("Displays a pop-up with a title and text for a certain amount of time on a specified UI element. "));
            // InputDialog's Options entry further down maps the array length to the kind of
            // control shown. That mapping is only described here and is applied elsewhere.
            builder.AddCustomAttributes(typeof(InputDialog), new DescriptionAttribute("Displays a dialog box that prompts the user with a label message and an input field."));
            // MessageBox here is the name as the using directives resolve it. Its property block
            // registers Text, Buttons, Caption, TopMost and ChosenButton.
            builder.AddCustomAttributes(typeof(MessageBox), new DescriptionAttribute("Displays a message box with a given text with the button options."));
            // SelectFile registers Filter and SelectedFile.
            builder.AddCustomAttributes(typeof(SelectFile), new DescriptionAttribute("Opens a dialog box to select a file."));
            // SelectFolder registers only SelectedFolder.
            builder.AddCustomAttributes(typeof(SelectFolder), new DescriptionAttribute("Opens a dialog box to select a folder."));

            //VB.Text

            builder.AddCustomAttributes(typeof(IsMatch), new DescriptionAttribute("Indicates whether the specified regular expression finds a match in the specified input string, using the specified matching options."));
            // The Matches text describes a collection result. Its Result entry further down says
            // the same in shorter form.
            builder.AddCustomAttributes(typeof(Matches), new DescriptionAttribute("Searches an input string for all occurrences of a regular expression and returns all the successful matches."));
            // Replace's RegexOption text is shorter than the other two regex activities' and does
            // not mention a bitwise combination.
            builder.AddCustomAttributes(typeof(Replace), new DescriptionAttribute("Within a specified input string, replaces strings that match a regular expression pattern with a specified replacement string."));

            //VB - Collections

            builder.AddCustomAttributes(typeof(GetRowItem), new DescriptionAttribute("Gets a value from a DataRow variable according to a specified column."));

            // AddDataColumn<> is registered in open generic form, and its property entries below
            // use the same open form.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), new DescriptionAttribute("Adds a DataColumn to a specified DataTable. "));
            // AddDataRow's property texts say DataRow takes priority over ArrayRow when both are
            // set.
            builder.AddCustomAttributes(typeof(AddDataRow), new DescriptionAttribute("Adds a DataRow to a specified DataTable."));
            // BuildDataTable gets only its DataTable output property described in this method.
            builder.AddCustomAttributes(typeof(BuildDataTable), new DescriptionAttribute("Creates a DataTable according to a specified schema."));
            // ClearDataTable registers a single DataTable property.
            builder.AddCustomAttributes(typeof(ClearDataTable), new DescriptionAttribute("Clears the specified DataTable of all data. "));
            // ForEachRow registers a single DataTable property.
            builder.AddCustomAttributes(typeof(ForEachRow), new DescriptionAttribute("Executes an action once for each row in the Datatable provided."));
            // MergeDataTable registers Destination, Source and MissingSchemaAction.
            builder.AddCustomAttributes(typeof(MergeDataTable), new DescriptionAttribute("Merges the specified DataTable with the current DataTable, indicating whether to preserve changes and how to handle missing schema in the current DataTable. "));
            // OutputDataTable registers Text and DataTable.
            builder.AddCustomAttributes(typeof(OutputDataTable), new DescriptionAttribute("Writes a DataTable to a string using the CSV format."));
            // RemoveDataColumn's property texts use the same Column, ColumnName, ColumnIndex
            // precedence as GetRowItem.
            builder.AddCustomAttributes(typeof(RemoveDataColumn), new DescriptionAttribute("Removes a DataColumn from a specified DataTable."));
            // RemoveDataRow registers DataTable, RowIndex and Row. Its texts do not say which of
            // RowIndex or Row wins.
            builder.AddCustomAttributes(typeof(RemoveDataRow), new DescriptionAttribute("Removes a DataRow from a specified DataTable."));

            //VB - Diagnostics

            builder.AddCustomAttributes(typeof(RemoveLogFields), new DescriptionAttribute("Removes custom log fields to each Log Message."));
            // AddLogFields' Fields text says the fields go on every later log line. That scope
            // belongs to the activity and is only described here.
            builder.AddCustomAttributes(typeof(AddLogFields), new DescriptionAttribute("Adds custom log fields to each Log Message. "));

            // CommentOut gets only a class description and no property entries in this method.
            builder.AddCustomAttributes(typeof(CommentOut), new DescriptionAttribute("A container where you can add activities that won't be executed at runtime."));
            // Comment registers a single Text property further down.
            builder.AddCustomAttributes(typeof(Comment), new DescriptionAttribute("Adds a comment into the workflow. "));
            // LogMessage registers Message and Level. The Level text names Trace, Info, Warn,
            // Error and Fatal.
            builder.AddCustomAttributes(typeof(LogMessage), new DescriptionAttribute("Writes the specified diagnostic message at the specified level. These messages are also sent to Orchestrator and displayed in the Logs page."));
            //VB - Execute

            builder.AddCustomAttributes(typeof(InvokeComMethod), new DescriptionAttribute("Invokes a method of a specified COM object."));
            //VB - Flow Control

            builder.AddCustomAttributes(typeof(FormatValue), new DescriptionAttribute("Associates a specific format to a generic value that can be used with .ToString and Parse operations. The available formats are Number, DateTime, Currency and Percentage."));
            // ForEachWithBodyFactory<> is registered in open generic form and gets no property
            // entries in this method.
            builder.AddCustomAttributes(typeof(ForEachWithBodyFactory<>), new DescriptionAttribute("Performs an activity or a series of activities on each element of an enumeration."));
            // Break has only a class description in this method.
            builder.AddCustomAttributes(typeof(Break), new DescriptionAttribute("Exits the For Each activity and continues the workflow with the activity that follows it."));
            // RetryScope registers NumberOfRetries, RetryInterval and ContinueOnError. The
            // RetryInterval text gives its unit as seconds, unlike the millisecond delays
            // elsewhere.
            builder.AddCustomAttributes(typeof(RetryScope), new DescriptionAttribute("Retries the contained activities as long as the condition is not met or an error is thrown. "));
            //VB - Validation

            builder.AddCustomAttributes(typeof(CheckFalse), new DescriptionAttribute("Checks if a given boolean expression is false and generates an error with a specified message when the expression is true."));
            // CheckTrue's class text is the mirror image of CheckFalse's. The two literals are
            // kept apart.
            builder.AddCustomAttributes(typeof(CheckTrue), new DescriptionAttribute("Checks if a given boolean expression is true and generates an error with a specified message when the expression is false."));

            //VB - Workflow

            builder.AddCustomAttributes(typeof(InvokeWorkflowFile), new DescriptionAttribute("Synchronously invokes a specified workflow, optionally passing it a list of input arguments."));

            // InvokeCode registers ContinueOnError, Arguments and Code.
            builder.AddCustomAttributes(typeof(InvokeCode), new DescriptionAttribute("Synchronously invokes VB.Net code, optionally passing it a list of arguments."));
            // InvokeWorkflowInteractive shares WorkflowFileName, ContinueOnError and Arguments
            // texts with InvokeWorkflowFile, and adds session settings of its own.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), new DescriptionAttribute("Synchronously invokes a specified workflow, forcing an interactive Windows session, if necessary. Optionally, you can pass it a list of input arguments."));

            //VB - ORC

            builder.AddCustomAttributes(typeof(ShouldStop), new DescriptionAttribute("Checks if Stop was triggered in UiPath Orchestrator."));

            // AddQueueItem's property block is the largest of the queue activities here. It
            // includes DeferDate, DueDate and Priority, which its texts describe as working
            // together in prioritisation.
            builder.AddCustomAttributes(typeof(AddQueueItem), new DescriptionAttribute("Adds a new item in the queue. The status of the item will be New."));
            // AddTransactionItem registers TransactionInformation, QueueType, TransactionItem,
            // TimeoutMS and Reference.
            builder.AddCustomAttributes(typeof(AddTransactionItem), new DescriptionAttribute("Adds a new item in the queue and starts a transaction. The status of the item will be set to InProgress. Returns the item as a QueueItem variable."));
            // GetQueueItem registers QueueType, TransactionItem and TimeoutMS.
            builder.AddCustomAttributes(typeof(GetQueueItem), new DescriptionAttribute("Gets an item from the queue so that you can process it (start the transaction) and sets its status to In Progress."));
            // SetTransactionStatus's property block includes failure fields: Reason, Details,
            // ErrorType and AssociatedFilePath.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), new DescriptionAttribute("Sets the status of a transaction item to Failed or Successful."));

            // GetRobotAsset registers Value, AssetName and TimeoutMS.
            builder.AddCustomAttributes(typeof(GetRobotAsset), new DescriptionAttribute("Gets a specified asset by using a provided AssetName. If the asset is not global, it must be assigned to the local robot in order to be retrieved."));
            // GetRobotCredential registers Username, Password, AssetName and TimeoutMS. The
            // lowercase n in Username differs from SetCredential's UserName and has to stay as
            // each class spells it.
            builder.AddCustomAttributes(typeof(GetRobotCredential), new DescriptionAttribute("Gets a specified credential by using a provided AssetName, and returns a username and a secure password."));
            // PostponeTransactionItem registers DeferDate, DueDate, TransactionItem and TimeoutMS.
            builder.AddCustomAttributes(typeof(PostponeTransactionItem), new DescriptionAttribute("Adds time parameters between which a transaction must be processed (not before Defer Date and no later than Due Date)."));

            // DoubleClickBody Factory and DoubleClick

            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // The defaults named here, 200 ms before and 300 ms after, are documentation only. The
            // real values come from the activity class, so changing a default there means editing
            // every copy of these sentences, which repeat for many types below.
            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // This ContinueOnError sentence appears again and again, one literal per type. Each
            // copy is a separate string, so a wording change must be repeated at every occurrence.
            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // This text names double-click as the default, while the Click entry below says single
            // click. Each string has to match its own activity's default, which this method never
            // reads.
            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), "ClickType", new DescriptionAttribute("Specifies the type of mouse click (single, double, up, down) used when simulating the click event. By default, double-click is selected."));
            // The MouseButton text is the same wherever it appears, but it is stored separately
            // under each type.
            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // This KeyModifiers text lists None as an option, while the Click version lists only
            // four modifiers. Copying one string over the other changes what the designer shows
            // for that type.
            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), "KeyModifiers", new DescriptionAttribute("Adds the specified KeyModifiers to the double-click. The following options are available: Alt, Ctrl, Shift, Win, None."));
            // The SimulateClick and SendWindowMessages descriptions mention each other by property
            // name inside their text. Renaming either property means updating the member string
            // here and the name written inside the other description.
            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), "SimulateClick", new DescriptionAttribute("If selected, it simulates the click by using the technology of the target application. This input method is the fastest of the three and works in the background. By default, this check box is not selected.       If neither this nor the SendWindowMessages check boxes are selected, the default method performs the click using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));
            // The runs of spaces inside this literal are part of the stored string, since
            // DescriptionAttribute keeps its text exactly as given.
            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), "SendWindowMessages", new DescriptionAttribute("If selected, the click is executed by sending a specific message to the target application. This input method can work in the background, is compatible with most desktop apps, but it is not the fastest of the methods. By default, this check box is not selected.       If neither this nor the SimulateClick check boxes are selected, the default method simulates the click by using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));

            //Click

            builder.AddCustomAttributes(typeof(Click), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // Click's DelayMS and DelayBefore texts are the same as DoubleClickWithBodyFactory's,
            // each tied to its own type.
            builder.AddCustomAttributes(typeof(Click), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(Click), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // This string names single click as the default.
            builder.AddCustomAttributes(typeof(Click), "ClickType", new DescriptionAttribute("Specifies the type of mouse click (single, double, up, down) used when simulating the click event. By default, single click is selected."));
            // Left button is named as the default here as well. The text only reports it; this
            // method sets no default.
            builder.AddCustomAttributes(typeof(Click), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // This KeyModifiers text names four options without None, unlike the double-click
            // entry above.
            builder.AddCustomAttributes(typeof(Click), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));
            // In this block SendWindowMessages comes before SimulateClick, the reverse of the
            // block above. This has no effect, since the two are separate members.
            builder.AddCustomAttributes(typeof(Click), "SendWindowMessages", new DescriptionAttribute("If selected, the click is executed by sending a specific message to the target application. This input method can work in the background, is compatible with most desktop apps, but it is not the fastest of the methods. By default, this check box is not selected.       If neither this nor the SimulateClick check boxes are selected, the default method simulates the click by using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));
            // Same text as the double-click class's SimulateClick entry, kept as its own literal.
            builder.AddCustomAttributes(typeof(Click), "SimulateClick", new DescriptionAttribute("If selected, it simulates the click by using the technology of the target application. This input method is the fastest of the three and works in the background. By default, this check box is not selected.       If neither this nor the SendWindowMessages check boxes are selected, the default method performs the click using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));

            // Hover

            builder.AddCustomAttributes(typeof(Hover), "SimulateHover", new DescriptionAttribute("If set to true, it simulates the hover by using the technology of the target application. This input method is the fastest of the three and works in the background. By default, this check box is not selected.       If neither this nor the SendWindowMessages check boxes are selected, the default method performs the hover using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));
            // This text names SimulateHover inside the string, matching the member string in the
            // line above. A rename has to touch both.
            builder.AddCustomAttributes(typeof(Hover), "SendWindowMessages", new DescriptionAttribute("If set to true, the hover is executed by sending a specific message to the target application. This input method can work in the background, is compatible with most desktop apps, but it is not the fastest of the methods. By default, this check box is not selected.       If neither this nor the SimulateHover check boxes are selected, the default method simulates the hover by using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));
            // Hover's delay pair uses DelayMS and DelayBefore, the same as Click.
            builder.AddCustomAttributes(typeof(Hover), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(Hover), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // Hover's ContinueOnError entry closes its block.
            builder.AddCustomAttributes(typeof(Hover), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //TypeSecureText

            builder.AddCustomAttributes(typeof(TypeSecureText), "SecureText", new DescriptionAttribute("The secure text to be written in the specified UI element. Note: This field supports only SecureString variables."));
            // TypeSecureText uses SimulateType, the same member name TypeInto uses further down.
            builder.AddCustomAttributes(typeof(TypeSecureText), "SimulateType", new DescriptionAttribute("If selected, it simulates the type by using the technology of the target application. This input method is the fastest of the three and works in the background. By default, this check box is not selected.       If neither this nor the SendWindowMessages check boxes are selected, the default method performs the type using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));
            // This text names SimulateType inside the string, so renaming that property means
            // editing this sentence too.
            builder.AddCustomAttributes(typeof(TypeSecureText), "SendWindowMessages", new DescriptionAttribute("If selected, the type is executed by sending a specific message to the target application. This input method can work in the background, is compatible with most desktop apps, but it is not the fastest of the methods. By default, this check box is not selected.       If neither this nor the SimulateType check boxes are selected, the default method simulates the type by using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));
            // TypeSecureText keeps DelayMS for the delay after the action, like the click
            // activities.
            builder.AddCustomAttributes(typeof(TypeSecureText), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(TypeSecureText), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // The text says the default is 10 ms and the maximum 1000 ms. Nothing here clamps a
            // value, so that upper bound holds only if the activity itself applies it.
            builder.AddCustomAttributes(typeof(TypeSecureText), "DelayBetweenKeys", new DescriptionAttribute("Delay time (in milliseconds) between two keystrokes. The default amount of time is 10 milliseconds. The maximum value is 1000 milliseconds."));
            // ClickBeforeTyping, EmptyField and Activate carry the same text for TypeSecureText,
            // SendHotkey and TypeInto, in three copies to keep in step.
            builder.AddCustomAttributes(typeof(TypeSecureText), "ClickBeforeTyping", new DescriptionAttribute("When this check box is selected, the specified UI element is clicked before the text is written."));
            // EmptyField's text, about erasing existing content before writing, is stored once per
            // typing class.
            builder.AddCustomAttributes(typeof(TypeSecureText), "EmptyField", new DescriptionAttribute("When this check box is selected, all previously-existing content in the UI element is erased before writing your text."));
            // This "Activate" is a property of TypeSecureText, named by string. It is separate
            // from the Activate class named through typeof earlier.
            builder.AddCustomAttributes(typeof(TypeSecureText), "Activate", new DescriptionAttribute("When this check box is selected, the specified UI element is brought to the foreground and activated before the text is written."));
            // The ContinueOnError entry closes the TypeSecureText block.
            builder.AddCustomAttributes(typeof(TypeSecureText), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //Send Hotkey

            builder.AddCustomAttributes(typeof(SendHotkey), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));
            builder.AddCustomAttributes(typeof(SendHotkey), "Key", new DescriptionAttribute("Key or keys that compose the hokey that is sent."));
            // SpecialKey is registered only for SendHotkey in this method.
            builder.AddCustomAttributes(typeof(SendHotkey), "SpecialKey", new DescriptionAttribute("Indicates if you are using a special key in the keyboard shortcut. A list of all available special keys is provided in the Key drop-down list."));
            // This text compares two input methods, not three. No Simulate-prefixed property is
            // registered for SendHotkey in this method.
            builder.AddCustomAttributes(typeof(SendHotkey), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the hotkey is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the click by using the hardware driver. The default method is slower, it cannot work in the background, but is compatible with all desktop apps."));
            // SendHotkey's delay entries match the typing activities': DelayMS, DelayBefore and
            // DelayBetweenKeys.
            builder.AddCustomAttributes(typeof(SendHotkey), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(SendHotkey), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // DelayBetweenKeys repeats the 10 ms default and 1000 ms maximum from TypeSecureText
            // as a separate literal.
            builder.AddCustomAttributes(typeof(SendHotkey), "DelayBetweenKeys", new DescriptionAttribute("Delay time (in milliseconds) between two keystrokes. The default amount of time is 10 milliseconds. The maximum value is 1000 milliseconds."));
            builder.AddCustomAttributes(typeof(SendHotkey), "ClickBeforeTyping", new DescriptionAttribute("When this check box is selected, the specified UI element is clicked before the text is written."));
            builder.AddCustomAttributes(typeof(SendHotkey), "EmptyField", new DescriptionAttribute("When this check box is selected, all previously-existing content in the UI element is erased before writing your text."));
            builder.AddCustomAttributes(typeof(SendHotkey), "Activate", new DescriptionAttribute("When this check box is selected, the specified UI element is brought to the foreground and activated before the text is written."));
            // The ContinueOnError entry closes the SendHotkey block.
            builder.AddCustomAttributes(typeof(SendHotkey), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //TypeInto

            builder.AddCustomAttributes(typeof(TypeInto), "Text", new DescriptionAttribute("The text to be written in the specified UI element. Special keys are supported, and you can select them from the activity's drop-down list."));
            // TypeInto's SimulateType text is close to TypeSecureText's but is not the same
            // string.
            builder.AddCustomAttributes(typeof(TypeInto), "SimulateType", new DescriptionAttribute("If selected, it simulates the type using the technology of the target application. This input method is the fastest of the three and works in the background. By default, this check box is not selected.       If neither this nor the SendWindowMessages check boxes are selected, the default method performs the click using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));
            // This SendWindowMessages text has single spaces where the TypeSecureText version has
            // a run of spaces. They are different literals.
            builder.AddCustomAttributes(typeof(TypeInto), "SendWindowMessages", new DescriptionAttribute("If selected, the type is executed by sending a specific message to the target application. This input method can work in the background, is compatible with most desktop apps, but it is not the fastest of the methods. By default, this check box is not selected. If neither this nor the SimulateType check boxes are selected, the default method simulates the click by using the hardware driver. The default method is the slowest, it cannot work in the background, but it is compatible with all desktop apps."));
            builder.AddCustomAttributes(typeof(TypeInto), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(TypeInto), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // A third copy of the DelayBetweenKeys sentence, after TypeSecureText and SendHotkey.
            builder.AddCustomAttributes(typeof(TypeInto), "DelayBetweenKeys", new DescriptionAttribute("Delay time (in milliseconds) between two keystrokes. The default amount of time is 10 milliseconds. The maximum value is 1000 milliseconds."));
            builder.AddCustomAttributes(typeof(TypeInto), "ClickBeforeTyping", new DescriptionAttribute("When this check box is selected, the specified UI element is clicked before the text is written."));
            builder.AddCustomAttributes(typeof(TypeInto), "EmptyField", new DescriptionAttribute("When this check box is selected, all previously-existing content in the UI element is erased before writing your text."));
            builder.AddCustomAttributes(typeof(TypeInto), "Activate", new DescriptionAttribute("When this check box is selected, the specified UI element is brought to the foreground and activated before the text is written."));
            // The ContinueOnError entry closes the TypeInto block.
            builder.AddCustomAttributes(typeof(TypeInto), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //Check

            builder.AddCustomAttributes(typeof(Check), "Action", new DescriptionAttribute("Specifies the exact action to be performed. The following options are available: Check - selects a check box or radio button. Uncheck - clears a check box or radio button. Toggle - changes the value of a toggle UI element."));
            // Check switches from DelayMS to DelayAfter for the delay after the action. The member
            // string follows this class's property name, and activities in this file use either
            // name, so check the class before copying a line.
            builder.AddCustomAttributes(typeof(Check), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // The 300 ms figure matches the DelayMS text used elsewhere, but here it is attached
            // to a property named DelayAfter.
            builder.AddCustomAttributes(typeof(Check), "DelayAfter", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(Check), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //SelectItem

            builder.AddCustomAttributes(typeof(SelectItem), "Item", new DescriptionAttribute("Specifies the item to be selected from the combo or list box. After indicating an element on screen, the list with all the available options is displayed in the activity."));
            // SelectItem uses DelayBefore and DelayAfter, the same pair as Check.
            builder.AddCustomAttributes(typeof(SelectItem), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(SelectItem), "DelayAfter", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // The ContinueOnError entry closes the SelectItem block.
            builder.AddCustomAttributes(typeof(SelectItem), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // GetValue's Value entry sits between the SelectItem and SelectMultipleItems blocks,
            // and its ContinueOnError entry follows SelectMultipleItems. Where a call sits does
            // not matter, since each one names its own type and member.
            builder.AddCustomAttributes(typeof(GetValue), "Value", new DescriptionAttribute("Enables you to store the text from the specified UI element in a variable, as well as make changes to the text with VB expressions. Variables created in this field are of GenericValue type."));
            // MultipleItems is registered only for SelectMultipleItems.
            builder.AddCustomAttributes(typeof(SelectMultipleItems), "MultipleItems", new DescriptionAttribute("Specifies the items to be selected in the list box."));
            // AddToSelection's text describes two outcomes, adding to the selection or clearing it
            // first. Which one happens depends on the property value, not on this method.
            builder.AddCustomAttributes(typeof(SelectMultipleItems), "AddToSelection", new DescriptionAttribute("Specifies if the items will be added to the existing selection or if the list box selection is first cleared."));

            // SelectMultipleItems uses DelayBefore and DelayAfter, like SelectItem.
            builder.AddCustomAttributes(typeof(SelectMultipleItems), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(SelectMultipleItems), "DelayAfter", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(SelectMultipleItems), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // This is GetValue's second and last property entry, placed after the
            // SelectMultipleItems block.
            builder.AddCustomAttributes(typeof(GetValue), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //SetValue
            builder.AddCustomAttributes(typeof(SetValue), "Text", new DescriptionAttribute("The string that is to be written to the Text attribute of a UI element. Note: All strings have to be written between quotation marks."));
            // SetValue uses DelayBefore and DelayAfter. Its Text entry on the line above asks for
            // quoted strings, and this method does not check that either.
            builder.AddCustomAttributes(typeof(SetValue), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(SetValue), "DelayAfter", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // The ContinueOnError entry closes the SetValue block.
            builder.AddCustomAttributes(typeof(SetValue), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //Activate
            builder.AddCustomAttributes(typeof(Activate), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // Activate, the class, uses DelayMS and DelayBefore, not the DelayAfter pair used by
            // SetValue.
            builder.AddCustomAttributes(typeof(Activate), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(Activate), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //Highlight
            builder.AddCustomAttributes(typeof(Highlight), "HighlightTime", new DescriptionAttribute("The amount of time (in milliseconds) in which the specified UI element is highlighted."));
            // The Color text says hex colour codes are accepted as well as the drop-down choices.
            // Parsing happens elsewhere; this line only attaches the sentence.
            builder.AddCustomAttributes(typeof(Highlight), "Color", new DescriptionAttribute("Enables you to specify the color of the highlight. A drop-down list with predefined colors is available, but you can also use hex color codes."));
            // Highlight's block ends without any delay entries.
            builder.AddCustomAttributes(typeof(Highlight), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //SetFocus
            builder.AddCustomAttributes(typeof(SetFocus), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // SetFocus uses DelayMS and DelayBefore.
            builder.AddCustomAttributes(typeof(SetFocus), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(SetFocus), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // Anchor
            builder.AddCustomAttributes(typeof(AnchorBase), "AnchorPosition", new DescriptionAttribute("Specifies to which edge of the container the control is anchored. The following options are available: Auto, Left, Top, Right, Bottom."));
            // AnchorBase gets ContinueOnError on the base class itself. No derived anchor class is
            // named in this method.
            builder.AddCustomAttributes(typeof(AnchorBase), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // FindRelative
            builder.AddCustomAttributes(typeof(FindRelative), "RelativeElement", new DescriptionAttribute("The relative UI element that you are looking for. Only UiElement variables are supported."));
            // FindRelative's block ends here, after RelativeElement.
            builder.AddCustomAttributes(typeof(FindRelative), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //IndicateOnScreen
            builder.AddCustomAttributes(typeof(IndicateOnScreen), "SelectScreenRegion", new DescriptionAttribute("When this check box is selected, you can select a region on the screen."));
            // HidePreview is registered only for IndicateOnScreen.
            builder.AddCustomAttributes(typeof(IndicateOnScreen), "HidePreview", new DescriptionAttribute("Hides the preview window when selecting a UI element."));
            // SelectedUiElement is IndicateOnScreen's output property. Its text limits it to
            // UiElement variables, a rule stated in text only.
            builder.AddCustomAttributes(typeof(IndicateOnScreen), "SelectedUiElement", new DescriptionAttribute("The selected UI element. Only UiElement variables are supported."));
            // The ContinueOnError entry closes the IndicateOnScreen block.
            builder.AddCustomAttributes(typeof(IndicateOnScreen), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // WaitUI
            builder.AddCustomAttributes(typeof(UiElementExists), "Exists", new DescriptionAttribute("Indicates if the element exists or not. The field supports only Boolean variables."));

            // FoundElement here belongs to WaitUiElementAppear. OnUiElementAppear and
            // WaitImageAppear each register their own FoundElement further down.
            builder.AddCustomAttributes(typeof(WaitUiElementAppear), "FoundElement", new DescriptionAttribute("The found UI element. This field supports only UiElement variables."));
            // WaitVisible and WaitActive are registered separately for WaitUiElementAppear and
            // OnUiElementAppear, with slightly different wording in each.
            builder.AddCustomAttributes(typeof(WaitUiElementAppear), "WaitVisible", new DescriptionAttribute("When this check box is selected, the activity waits for the specified UI element to become visible."));
            // This WaitActive text says the activity waits for the element to become active. The
            // OnUiElementAppear version adds the word "also".
            builder.AddCustomAttributes(typeof(WaitUiElementAppear), "WaitActive", new DescriptionAttribute("When this check box is selected, the activity waits for the specified UI element to become active."));
            builder.AddCustomAttributes(typeof(WaitUiElementAppear), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // WaitNotVisible's text says the wait ends once the element is off screen, even if it
            // is still active. That is behaviour described here, not code.
            builder.AddCustomAttributes(typeof(WaitUiElementVanish), "WaitNotVisible", new DescriptionAttribute("When this check box is selected, the activity waits only until the UI element disappears from the screen even if it is still active."));
            // WaitNotActive is the second of WaitUiElementVanish's two wait options.
            builder.AddCustomAttributes(typeof(WaitUiElementVanish), "WaitNotActive", new DescriptionAttribute("When this check box is selected, the activity waits only until the specified UI element is no longer active."));
            builder.AddCustomAttributes(typeof(WaitUiElementVanish), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //FindChildren
            builder.AddCustomAttributes(typeof(FindChildren), "Filter", new DescriptionAttribute("XML string specifying the conditions all UI objects in the collection should meet."));
            // The Scope text lists children, descendants, top level, process and thread. The
            // actual values come from the property's own type.
            builder.AddCustomAttributes(typeof(FindChildren), "Scope", new DescriptionAttribute("Enables you to set the scope of the UI elements in the collection. The following options are available: children, descendants, top level, process, thread."));
            // The Children text names IEnumerable<UiElement> as the only accepted type, as
            // documentation only.
            builder.AddCustomAttributes(typeof(FindChildren), "Children", new DescriptionAttribute("All UI children found according to the filter and scope set. The field supports only IEnumerable<UiElement> variables."));
            // The ContinueOnError entry closes the FindChildren block.
            builder.AddCustomAttributes(typeof(FindChildren), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GetAncestor

            builder.AddCustomAttributes(typeof(GetAncestor), "UpLevels", new DescriptionAttribute("Specifies at which level of the UI hierarchy to find the ancestor."));
            // Ancestor is GetAncestor's output property.
            builder.AddCustomAttributes(typeof(GetAncestor), "Ancestor", new DescriptionAttribute("The resulted ancestor. The field supports only UiElement variables."));
            builder.AddCustomAttributes(typeof(GetAncestor), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //ElementScope

            builder.AddCustomAttributes(typeof(ElementScope), "UiElement", new DescriptionAttribute("The UiElement to be used in subsequent children activities."));
            // The ContinueOnError entry closes the ElementScope block.
            builder.AddCustomAttributes(typeof(ElementScope), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GetAttribute
            builder.AddCustomAttributes(typeof(GetAttribute), "Result", new DescriptionAttribute("The value for the specified attribute."));
            // The Attribute text accepts only strings. The WaitAttribute entry further down makes
            // the same point for String variables.
            builder.AddCustomAttributes(typeof(GetAttribute), "Attribute", new DescriptionAttribute("The name of the attribute to be retrieved. This field supports only strings."));
            builder.AddCustomAttributes(typeof(GetAttribute), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // The Direction text lists left, top, right, bottom, rectangle and translate as
            // options.
            builder.AddCustomAttributes(typeof(SetClippingRegion), "Direction", new DescriptionAttribute("The direction in which to expand the clipping region. The following options are available: left, top, right, bottom, rectangle, translate."));
            // The Size text allows negative offsets as well as positive ones. No range is checked
            // here.
            builder.AddCustomAttributes(typeof(SetClippingRegion), "Size", new DescriptionAttribute("The offset to move in each direction. The pixel offset in the following directions: left, top, right, bottom. It supports both positive and negative numbers."));
            // Region names UiPath.Core.Region as the only accepted type, stated in text only.
            builder.AddCustomAttributes(typeof(SetClippingRegion), "Region", new DescriptionAttribute("Enables you to start the clipping region from an already-existing region. This field supports only UiPath.Core.Region variables."));
            // The text says Element and Selector cannot be used together. This line records the
            // rule and does not enforce it.
            builder.AddCustomAttributes(typeof(SetClippingRegion), "Element", new DescriptionAttribute("Use the Element object returned by another activity. This property cannot be used alongside Selector property. This field supports only UiElement variables."));
            builder.AddCustomAttributes(typeof(SetClippingRegion), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GetPosition
            builder.AddCustomAttributes(typeof(GetPosition), "Rectangle", new DescriptionAttribute("The resulting bounding rectangle for the specified UiElement in screen coordinates. It supports only Rectangle variables."));
            // GetPosition's block holds Rectangle and ContinueOnError.
            builder.AddCustomAttributes(typeof(GetPosition), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //TakeScreenshot
            builder.AddCustomAttributes(typeof(TakeScreenshot), "Screenshot", new DescriptionAttribute("The resulted screenshot. The field supports only Image variables."));
            // TakeScreenshot names its pre-capture delay WaitBefore and gives a 300 ms default.
            // That is 300, not the 200 ms stated for the DelayBefore properties elsewhere.
            builder.AddCustomAttributes(typeof(TakeScreenshot), "WaitBefore", new DescriptionAttribute("Delay time (in milliseconds) before taking the screenshot of the specified UI element. The default amount of time is 300 milliseconds."));
            // The ContinueOnError entry closes the TakeScreenshot block.
            builder.AddCustomAttributes(typeof(TakeScreenshot), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //WaitAttribute
            builder.AddCustomAttributes(typeof(WaitAttribute), "Attribute", new DescriptionAttribute("The name of the attribute to wait for. A predefined list of attributes is available as a drop-down list in the activity. This field supports only String variables."));
            // AttributeValue is the value WaitAttribute compares against, as described here.
            builder.AddCustomAttributes(typeof(WaitAttribute), "AttributeValue", new DescriptionAttribute("The expected value of the specified attribute. This field supports only String variables."));
            // 30000 ms is 30 s, as the text says. The same timeout sentence is repeated for many
            // types below and on the Target base at the end.
            builder.AddCustomAttributes(typeof(WaitAttribute), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // WaitAttribute names its target Element, the same member name as the Target base
            // entry at the end of the method.
            builder.AddCustomAttributes(typeof(WaitAttribute), "Element", new DescriptionAttribute("The UI element that should contain the specified attribute. This field supports only UiElement variables."));
            builder.AddCustomAttributes(typeof(WaitAttribute), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //OnUiElementAppear
            builder.AddCustomAttributes(typeof(OnUiElementAppear), "WaitVisible", new DescriptionAttribute("When this check box is selected, the activity waits for the specified UI element to be visible."));
            // OnUiElementAppear's WaitActive wording differs from WaitUiElementAppear's by the
            // word "also".
            builder.AddCustomAttributes(typeof(OnUiElementAppear), "WaitActive", new DescriptionAttribute("When this check box is selected, the activity also waits for the specified UI element to be active."));
            // FoundElement for OnUiElementAppear is described as the resulting element.
            builder.AddCustomAttributes(typeof(OnUiElementAppear), "FoundElement", new DescriptionAttribute("The resulted UI element. This field supports only UiElement variables."));
            builder.AddCustomAttributes(typeof(OnUiElementAppear), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // RepeatForever's text here gives no default, unlike the image containers and
            // MonitorEvents.
            builder.AddCustomAttributes(typeof(OnUiElementAppear), "RepeatForever", new DescriptionAttribute("Enables you to perpetually repeat this activity. Only boolean values (True, False) are supported."));

            //OnUiElementVanish
            builder.AddCustomAttributes(typeof(OnUiElementVanish), "WaitNotVisible", new DescriptionAttribute("When this check box is selected, the activity waits for the specified UI element to no longer be visible on the screen before performing any other action."));
            // WaitNotActive for OnUiElementVanish is registered apart from the same-named property
            // on WaitUiElementVanish.
            builder.AddCustomAttributes(typeof(OnUiElementVanish), "WaitNotActive", new DescriptionAttribute("When this check box is selected, the activity waits for the specified UI element to no longer be active before performing any other action."));
            builder.AddCustomAttributes(typeof(OnUiElementVanish), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // RepeatForever for OnUiElementVanish uses the same text as OnUiElementAppear's.
            builder.AddCustomAttributes(typeof(OnUiElementVanish), "RepeatForever", new DescriptionAttribute("Enables you to perpetually repeat this activity. Only boolean values (True, False) are supported."));

            //DoubleClickText

            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // The text activities use DelayMS and DelayBefore, the same as the direct click
            // activities.
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // The quotation-mark note is a reminder to the user. This method does not check how
            // values are entered.
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "Text", new DescriptionAttribute("The string to be double-clicked. Note: All strings have to placed between quotation marks."));
            // The Occurrence text describes a one-based count: for a string that appears 4 times,
            // 1 picks the first and 4 the last. Nothing in this method reads or checks that
            // number.
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to double-click. For example, if the string appears 4 times and you want to double-click the first occurrence, write 1 in this field. The default value is 1."));
            // This ClickType text names double-click as the default, matching
            // DoubleClickWithBodyFactory's entry.
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "ClickType", new DescriptionAttribute("Specifies the type of mouse click (single, double, up, down) used when simulating the click event.By default, double-click is selected."));
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // This text describes two input methods. No Simulate-prefixed property is registered
            // for the double-click text class.
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the click is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the click by using the hardware driver. The default method is slower, it cannot work in the background, but is compatible with all desktop apps."));
            // FormattedText is registered for the text-based activities (DoubleClickText,
            // ClickText, HoverText, FindText, GetVisibleText and TextExists), each as its own
            // literal.
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "FormattedText", new DescriptionAttribute("If this check box is selected, the screen layout of the selected text is preserved."));
            // This KeyModifiers text is the four-option version.
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));

            //ClickText
            builder.AddCustomAttributes(typeof(ClickText), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // ClickText's delay pair matches DoubleClickTextWithBodyFactory's.
            builder.AddCustomAttributes(typeof(ClickText), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(ClickText), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // This string names single click as the default, like the Click entry further up.
            builder.AddCustomAttributes(typeof(ClickText), "ClickType", new DescriptionAttribute("Specifies the type of mouse click (single, double, up, down) used when simulating the click event. By default, single click is selected."));
            builder.AddCustomAttributes(typeof(ClickText), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // The Text entry for ClickText asks for quoted strings. That wording is shared across
            // the text-search activities.
            builder.AddCustomAttributes(typeof(ClickText), "Text", new DescriptionAttribute("The string to be clicked. Note: All strings have to placed between quotation marks."));
            // Same one-based Occurrence count as the double-click text entry: 1 for the first of
            // several matches.
            builder.AddCustomAttributes(typeof(ClickText), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to click. For example, if the string appears 4 times and you want to click the first occurrence, write 1 in this field. The default value is 1."));
            // This SendWindowMessages text is the same as the one for the double-click text class.
            builder.AddCustomAttributes(typeof(ClickText), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the click is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the click by using the hardware driver. The default method is slower, it cannot work in the background, but is compatible with all desktop apps."));
            builder.AddCustomAttributes(typeof(ClickText), "FormattedText", new DescriptionAttribute("If this check box is selected, the screen layout of the selected text is preserved."));
            // The KeyModifiers entry closes ClickText's options before its block ends.
            builder.AddCustomAttributes(typeof(ClickText), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));

            //HoverText
            builder.AddCustomAttributes(typeof(HoverText), "Text", new DescriptionAttribute("The string that you want to hover over. Note: All strings have to placed between quotation marks."));
            builder.AddCustomAttributes(typeof(HoverText), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to click. For example, if the string appears 4 times and you want to click the first occurrence, write 1 in this field. The default value is 1."));
            // This SendWindowMessages text describes hovering, in its own literal apart from the
            // click versions.
            builder.AddCustomAttributes(typeof(HoverText), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the hover is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the hover by using the hardware driver. The default method is the slowest, it cannot work in the background, but is compatible with all desktop apps."));
            // FormattedText for HoverText uses the same text as for ClickText.
            builder.AddCustomAttributes(typeof(HoverText), "FormattedText", new DescriptionAttribute("If this check box is selected, the screen layout of the selected text is preserved."));

            // HoverText's delay entries come after its options, a different order from ClickText.
            // The order makes no difference.
            builder.AddCustomAttributes(typeof(HoverText), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(HoverText), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // The ContinueOnError entry closes the HoverText block.
            builder.AddCustomAttributes(typeof(HoverText), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //FindText
            builder.AddCustomAttributes(typeof(FindText), "Text", new DescriptionAttribute("The string you are searching for. Note: All strings have to placed between quotation marks."));
            builder.AddCustomAttributes(typeof(FindText), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to click. For example, if the string appears 4 times and you want to click the first occurrence, write 1 in this field. The default value is 1."));
            // FindText names this property UiElement, while FindOCRTextWithBodyFactory names the
            // same idea Element. The member strings must follow each class.
            builder.AddCustomAttributes(typeof(FindText), "UiElement", new DescriptionAttribute("The UI element where the string you are looking for is located. This field supports only UiElement variables."));
            builder.AddCustomAttributes(typeof(FindText), "FormattedText", new DescriptionAttribute("If this check box is selected, the screen layout of the selected text is preserved."));
            // The ContinueOnError entry closes the FindText block.
            builder.AddCustomAttributes(typeof(FindText), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GetFullText
            builder.AddCustomAttributes(typeof(GetFullText), "Text", new DescriptionAttribute("The string extracted from the indicated UI element."));
            builder.AddCustomAttributes(typeof(GetFullText), "IgnoreHidden", new DescriptionAttribute("If this check box is selected, string information from the indicated UI element is NOT extracted. By default, this check box is not selected."));
            // The ContinueOnError entry closes the GetFullText block.
            builder.AddCustomAttributes(typeof(GetFullText), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GetVisibleText

            builder.AddCustomAttributes(typeof(GetVisibleText), "Text", new DescriptionAttribute("The string extracted from the indicated UI element."));
            // WordsInfo names TextInfo as its only accepted type. The same text is registered
            // again for GetOCRTextWithBodyFactory.
            builder.AddCustomAttributes(typeof(GetVisibleText), "WordsInfo", new DescriptionAttribute("The screen coordinates of each word found in the indicated UI element. This field supports only TextInfo variables."));
            // The Separators text says an empty field means all known separators are used. That
            // fallback is applied elsewhere; this line only describes it.
            builder.AddCustomAttributes(typeof(GetVisibleText), "Separators", new DescriptionAttribute("Specify the characters used as string separators. If the field is empty, all known text separators are used (space, full stop, comma etc.)."));
            // FormattedText here describes the scraped text, rather than the selected text as in
            // the click activities.
            builder.AddCustomAttributes(typeof(GetVisibleText), "FormattedText", new DescriptionAttribute("If this check box is selected, the screen layout of the scraped text is preserved."));
            // The ContinueOnError entry closes the GetVisibleText block.
            builder.AddCustomAttributes(typeof(GetVisibleText), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // TextExists

            builder.AddCustomAttributes(typeof(TextExists), "Text", new DescriptionAttribute("The string you are searching for. Note: All strings have to placed between quotation marks."));
            // This Occurrence text uses "find" rather than "click", since TextExists does not
            // click.
            builder.AddCustomAttributes(typeof(TextExists), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to find. For example, if the string appears 4 times and you want to find the first occurrence, write 1 in this field. The default value is 1."));
            // FormattedText for TextExists uses the "scraped text" wording, like GetVisibleText.
            builder.AddCustomAttributes(typeof(TextExists), "FormattedText", new DescriptionAttribute("If this check box is selected, the screen layout of the scraped text is preserved."));
            // Exists names Boolean variables as the only accepted type.
            builder.AddCustomAttributes(typeof(TextExists), "Exists", new DescriptionAttribute("Indicates if the text exists or not. The field supports only Boolean variables."));

            //ClickOCRText
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "ClickType", new DescriptionAttribute("Specifies the type of mouse click (single, double, up, down) used when simulating the click event.By default, single click is selected."));
            // The OCR click class's MouseButton text is the same as the others, as its own
            // literal.
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // This SendWindowMessages text is the same as ClickText's.
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the click is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the click by using the hardware driver. The default method is slower, it cannot work in the background, but is compatible with all desktop apps."));
            // This KeyModifiers text is the four-option version.
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));
            // The OCR click class keeps DelayMS and DelayBefore.
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // This Text entry has the same wording as ClickText's.
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "Text", new DescriptionAttribute("The string to be clicked. Note: All strings have to placed between quotation marks."));
            // Same one-based Occurrence count: for 4 matches, 1 targets the first.
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to click. For example, if the string appears 4 times and you want to click the first occurrence, write 1 in this field. The default value is 1."));
            // The ContinueOnError entry closes the OCR click block.
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //HoverOCRText
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the hover is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the hover by using the hardware driver. The default method is the slowest, it cannot work in the background, but is compatible with all desktop apps."));
            // The OCR hover class's delay entries come right after SendWindowMessages.
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // This Text entry has the same wording as HoverText's.
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), "Text", new DescriptionAttribute("The string that you want to hover over. Note: All strings have to placed between quotation marks."));
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to click. For example, if the string appears 4 times and you want to click the first occurrence, write 1 in this field. The default value is 1."));
            // The ContinueOnError entry closes the OCR hover block.
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // DoubleClickOCRText

            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "ClickType", new DescriptionAttribute("Specifies the type of mouse click (single, double, up, down) used when simulating the click event. By default, double-click is selected."));
            // The OCR double-click class's MouseButton entry follows its ClickType entry.
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // This text describes a double-click in its own words, apart from the single-click OCR
            // version.
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the double-click is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the double-click by using the hardware driver. The default method is slower, it cannot work in the background, but is compatible with all desktop apps."));
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));
            // The OCR double-click class keeps DelayMS and DelayBefore.
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // This Text entry has the same wording as the double-click text class's.
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "Text", new DescriptionAttribute("The string to be double-clicked. Note: All strings have to placed between quotation marks."));
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to click. For example, if the string appears 4 times and you want to click the first occurrence, write 1 in this field. The default value is 1."));
            // The ContinueOnError entry closes the OCR double-click block.
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // GetOCRText

            builder.AddCustomAttributes(typeof(GetOCRTextWithBodyFactory), "Text", new DescriptionAttribute("The string extracted from the indicated UI element."));
            // WordsInfo for GetOCRTextWithBodyFactory has the same text as GetVisibleText's.
            builder.AddCustomAttributes(typeof(GetOCRTextWithBodyFactory), "WordsInfo", new DescriptionAttribute("The screen coordinates of each word found in the indicated UI element. This field supports only TextInfo variables."));
            // The ContinueOnError entry closes the GetOCRText block.
            builder.AddCustomAttributes(typeof(GetOCRTextWithBodyFactory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // FindOCRText

            builder.AddCustomAttributes(typeof(FindOCRTextWithBodyFactory), "Text", new DescriptionAttribute("The text you are searching for. Note: All strings have to placed between quotation marks."));
            // Same one-based Occurrence count as the other text searches.
            builder.AddCustomAttributes(typeof(FindOCRTextWithBodyFactory), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to click. For example, if the string appears 4 times and you want to click the first occurrence, write 1 in this field. The default value is 1."));
            // The output property here is named Element, not UiElement as in FindText. The member
            // strings must follow each class.
            builder.AddCustomAttributes(typeof(FindOCRTextWithBodyFactory), "Element", new DescriptionAttribute("The UI element where the string you were looking for is located. This field supports only UiElement variables."));
            // The ContinueOnError entry closes the FindOCRText block.
            builder.AddCustomAttributes(typeof(FindOCRTextWithBodyFactory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // MicrosoftCloudOCR

            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "ApiKey", new DescriptionAttribute("The API key used to provide you access to the Microsoft Cloud OCR."));
            // The Language text for MicrosoftCloudOCR lists no options. The AbbyyOCR version lists
            // English and Automatic.
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "Language", new DescriptionAttribute("The language used by the OCR engine to extract the text from the UI element or image."));
            // Text is the engine's string output, named the same on every OCR engine class here.
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "Text", new DescriptionAttribute("The extracted text. This field supports only String variables."));
            // Image is the input image on every OCR engine class here, each with its own literal.
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "Image", new DescriptionAttribute("The image that you want to process. This field supports only Image variables."));
            // ExtractWords' text says word positions are extracted when it is selected. That
            // happens elsewhere; this line only describes it.
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "ExtractWords", new DescriptionAttribute("If this check box is selected, the on-screen position of each detected word is extracted."));
            // The Scale text makes 1 the default. By its wording, 2 enlarges the image and 0.5
            // shrinks it. No range is checked in this method.
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "Scale", new DescriptionAttribute("The scaling factor of the selected UI element or image. The higher the number is, the more you enlarge the image. This can provide a better OCR read and it is recommended with small images. If you want to scale down, values between 0 and 1 are also accepted.  By default, the value is 1."));
            // Result's text names IEnumerable<KeyValuePair<Rectangle,String>> as the accepted
            // type.
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "Result", new DescriptionAttribute("The extracted words along with their on-screen position. This field supports only IEnumerable<KeyValuePair<Rectangle,String>> variables."));

            // GoogleCloudOCR

            builder.AddCustomAttributes(typeof(GoogleCloudOCR), "ApiKey", new DescriptionAttribute("The API key used to provide you access to the Google Cloud OCR."));
            // GoogleCloudOCR's Language text is the same as MicrosoftCloudOCR's.
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), "Language", new DescriptionAttribute("The language used by the OCR engine to extract the text from the UI element or image."));
            // Text for GoogleCloudOCR has the same wording as the Microsoft cloud entry.
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), "Text", new DescriptionAttribute("The extracted text. This field supports only String variables."));
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), "Image", new DescriptionAttribute("The image that you want to process. This field supports only Image variables."));
            // ExtractWords for GoogleCloudOCR is a separate literal with the same wording.
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), "ExtractWords", new DescriptionAttribute("If this check box is selected, the on-screen position of each detected word is extracted."));
            // This Scale text is the same as MicrosoftCloudOCR's, including the default of 1.
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), "Scale", new DescriptionAttribute("The scaling factor of the selected UI element or image. The higher the number is, the more you enlarge the image. This can provide a better OCR read and it is recommended with small images. If you want to scale down, values between 0 and 1 are also accepted.  By default, the value is 1."));
            // Result for GoogleCloudOCR names the same IEnumerable type as the Microsoft cloud
            // entry.
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), "Result", new DescriptionAttribute("The extracted words along with their on-screen position. This field supports only IEnumerable<KeyValuePair<Rectangle,String>> variables."));

            // AbbyyOCR

            builder.AddCustomAttributes(typeof(AbbyyOCR), "Language", new DescriptionAttribute("The language used by the OCR engine to extract the text from the UI element or image. The following options are available: English and Automatic."));
            // AbbyyOCR's Text says "string" where the cloud engines say "text". These are two
            // different literals.
            builder.AddCustomAttributes(typeof(AbbyyOCR), "Text", new DescriptionAttribute("The extracted string. This field supports only String variables."));
            builder.AddCustomAttributes(typeof(AbbyyOCR), "Image", new DescriptionAttribute("The image that you want to process. This field supports only Image variables."));
            // ExtractWords for AbbyyOCR uses the shared wording.
            builder.AddCustomAttributes(typeof(AbbyyOCR), "ExtractWords", new DescriptionAttribute("If this check box is selected, the on-screen position of each detected word is extracted."));
            // The Profile text lists None, Screen, Scan and Legacy, and names Legacy as the
            // default. The same literal is repeated for GoogleOCR and MicrosoftOCR.
            builder.AddCustomAttributes(typeof(AbbyyOCR), "Profile", new DescriptionAttribute("Choose a preprocessing profile for the specified image or UI element to achieve a better OCR read. The following options are available: None - does not apply a preprocessing profile; Screen - preprocessing suitable for remote desktop applications; Scan - preprocessing suitable for scanned files; Legacy - uses the engine's default settings for preprocessing images, this is the default option."));
            // The same Scale wording with a default of 1, in its own literal for AbbyyOCR.
            builder.AddCustomAttributes(typeof(AbbyyOCR), "Scale", new DescriptionAttribute("The scaling factor of the selected UI element or image. The higher the number is, the more you enlarge the image. This can provide a better OCR read and it is recommended with small images. If you want to scale down, values between 0 and 1 are also accepted.  By default, the value is 1."));
            builder.AddCustomAttributes(typeof(AbbyyOCR), "Result", new DescriptionAttribute("The extracted words along with their on-screen position. This field supports only KeyValuePair<Rectangle,String> variables."));

            // AbbyyCloudOCR

            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "ApplicationID", new DescriptionAttribute("The application ID provided when subscribing to the Abbyy Cloud OCR service. Note: All strings must be placed between quotation marks."));
            // Password is entered as a property value. This method only attaches a description and
            // holds no credential.
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "Password", new DescriptionAttribute("The password provided when subscribing to the Abbyy Cloud OCR service. Note: All strings must be placed between quotation marks."));
            // ServerUrl's text asks for a quoted string, in line with the other AbbyyCloudOCR
            // entries.
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "ServerUrl", new DescriptionAttribute("The Server URL provided when subscribing to the Abbyy Cloud OCR service. Note: All strings must be placed between quotation marks."));
            // AbbyyCloudOCR's Language text asks for a quoted string, unlike the other OCR
            // Language entries.
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "Language", new DescriptionAttribute("The language used by the OCR engine to extract the text. Note: All strings must be placed between quotation marks."));
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "Text", new DescriptionAttribute("The extracted string. This field supports only String variables."));
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "Image", new DescriptionAttribute("The image that you want to process. This field supports only Image variables."));
            // ExtractWords for AbbyyCloudOCR uses the shared wording.
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "ExtractWords", new DescriptionAttribute("If this check box is selected, the on-screen position of each detected word is extracted."));
            // The same Scale wording again, default 1, for AbbyyCloudOCR.
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "Scale", new DescriptionAttribute("The scaling factor of the selected UI element or image. The higher the number is, the more you enlarge the image. This can provide a better OCR read and it is recommended with small images. If you want to scale down, values between 0 and 1 are also accepted.  By default, the value is 1."));
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "Result", new DescriptionAttribute("The extracted words along with their on-screen position. This field supports only KeyValuePair<Rectangle,String> variables."));

            // GoogleOCR

            builder.AddCustomAttributes(typeof(GoogleOCR), "AllowedCharacters", new DescriptionAttribute("The OCR engine extracts the given string according to the characters specified here."));
            // DeniedCharacters is the opposite of AllowedCharacters on the line above. Both are
            // registered only for GoogleOCR.
            builder.AddCustomAttributes(typeof(GoogleOCR), "DeniedCharacters", new DescriptionAttribute("The OCR engine extracts the given string without taking into account the characters specified here."));
            // The Invert text says colours are inverted before scraping, which helps when the
            // background is darker than the text. That processing happens elsewhere.
            builder.AddCustomAttributes(typeof(GoogleOCR), "Invert", new DescriptionAttribute("If this check box is selected, the colors of the UI element are inverted before scraping. This is useful when the background is darker than the text color."));
            // GoogleOCR's Language text mentions only the UI element, not an image.
            builder.AddCustomAttributes(typeof(GoogleOCR), "Language", new DescriptionAttribute("The language used by the OCR engine to extract the string from the UI element."));
            builder.AddCustomAttributes(typeof(GoogleOCR), "Text", new DescriptionAttribute("The extracted string. This field supports only String variables."));
            builder.AddCustomAttributes(typeof(GoogleOCR), "Image", new DescriptionAttribute("The image that you want to process. This field supports only Image variables."));
            builder.AddCustomAttributes(typeof(GoogleOCR), "ExtractWords", new DescriptionAttribute("If this check box is selected, the on-screen position of each detected word is extracted."));
            // The second copy of the Profile text, naming Legacy as the default.
            builder.AddCustomAttributes(typeof(GoogleOCR), "Profile", new DescriptionAttribute("Choose a preprocessing profile for the specified image or UI element to achieve a better OCR read. The following options are available: None - does not apply a preprocessing profile; Screen - preprocessing suitable for remote desktop applications; Scan - preprocessing suitable for scanned files; Legacy - uses the engine's default settings for preprocessing images, this is the default option."));
            // The Scale text for GoogleOCR, default 1.
            builder.AddCustomAttributes(typeof(GoogleOCR), "Scale", new DescriptionAttribute("The scaling factor of the selected UI element or image. The higher the number is, the more you enlarge the image. This can provide a better OCR read and it is recommended with small images. If you want to scale down, values between 0 and 1 are also accepted.  By default, the value is 1."));
            // Result for GoogleOCR names the IEnumerable form of the result type.
            builder.AddCustomAttributes(typeof(GoogleOCR), "Result", new DescriptionAttribute("The extracted words along with their on-screen position. This field supports only IEnumerable<KeyValuePair<Rectangle,String>> variables."));

            // MicrosoftOCR
            builder.AddCustomAttributes(typeof(MicrosoftOCR), "Language", new DescriptionAttribute("The language used by the OCR engine to extract the text from the UI element or image."));
            // MicrosoftOCR's Text uses "string", like AbbyyOCR's.
            builder.AddCustomAttributes(typeof(MicrosoftOCR), "Text", new DescriptionAttribute("The extracted string. This field supports only String variables."));
            builder.AddCustomAttributes(typeof(MicrosoftOCR), "Image", new DescriptionAttribute("The image that you want to process. This field supports only Image variables."));
            builder.AddCustomAttributes(typeof(MicrosoftOCR), "ExtractWords", new DescriptionAttribute("If this check box is selected, the on-screen position of each detected word is extracted."));
            // The third copy of the Profile text, for MicrosoftOCR.
            builder.AddCustomAttributes(typeof(MicrosoftOCR), "Profile", new DescriptionAttribute("Choose a preprocessing profile for the specified image or UI element to achieve a better OCR read. The following options are available: None - does not apply a preprocessing profile; Screen - preprocessing suitable for remote desktop applications; Scan - preprocessing suitable for scanned files; Legacy - uses the engine's default settings for preprocessing images, this is the default option."));
            // The Scale text for MicrosoftOCR, default 1.
            builder.AddCustomAttributes(typeof(MicrosoftOCR), "Scale", new DescriptionAttribute("The scaling factor of the selected UI element or image. The higher the number is, the more you enlarge the image. This can provide a better OCR read and it is recommended with small images. If you want to scale down, values between 0 and 1 are also accepted.  By default, the value is 1."));
            // Result for MicrosoftOCR names the IEnumerable form.
            builder.AddCustomAttributes(typeof(MicrosoftOCR), "Result", new DescriptionAttribute("The extracted words along with their on-screen position. This field supports only IEnumerable<KeyValuePair<Rectangle,String>> variables."));

            // OCRTextExists
            builder.AddCustomAttributes(typeof(OCRTextExistsWithBodyFactory), "Text", new DescriptionAttribute("The string you are searching for. Note: All strings have to placed between quotation marks."));
            // This Occurrence text uses "find", like TextExists's.
            builder.AddCustomAttributes(typeof(OCRTextExistsWithBodyFactory), "Occurrence", new DescriptionAttribute("If the string in the Text field appears more than once in the indicated UI element, specify here the number of the occurrence that you want to find. For example, if the string appears 4 times and you want to find the first occurrence, write 1 in this field. The default value is 1."));
            // Exists for the OCR text-exists class has the same text as TextExists's.
            builder.AddCustomAttributes(typeof(OCRTextExistsWithBodyFactory), "Exists", new DescriptionAttribute("Indicates if the text exists or not. The field supports only Boolean variables."));

            //DoubleClickImage
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the double-click is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the double-click by using the hardware driver. The default method is the slowest, it cannot work in the background, but is compatible with all desktop apps."));
            // The image double-click class uses the four-option KeyModifiers text.
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));
            // This string names double-click as the default for the image variant.
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), "ClickType", new DescriptionAttribute("Specifies the type of mouse click (single, double, up, down) used when simulating the click event. By default, double-click is selected."));
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // The image double-click class keeps DelayMS and DelayBefore.
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // The ContinueOnError entry closes the DoubleClickImage block.
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // ClickImage
            builder.AddCustomAttributes(typeof(ClickImage), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // ClickImage's delay entries come first in its block.
            builder.AddCustomAttributes(typeof(ClickImage), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(ClickImage), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // This ClickType text has no default sentence, unlike the other click activities'
            // entries.
            builder.AddCustomAttributes(typeof(ClickImage), "ClickType", new DescriptionAttribute("Specifies the type of mouse click (single, double, up, down) used when simulating the click event."));
            builder.AddCustomAttributes(typeof(ClickImage), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // The four-option KeyModifiers text for ClickImage.
            builder.AddCustomAttributes(typeof(ClickImage), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));
            // This SendWindowMessages text calls the hardware method "the slowest" while
            // describing two methods. It is a separate literal from the text versions.
            builder.AddCustomAttributes(typeof(ClickImage), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the click is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the click by using the hardware driver. The default method is the slowest, it cannot work in the background, but is compatible with all desktop apps."));

            // HoverImage

            builder.AddCustomAttributes(typeof(HoverImage), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the hover is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the hover by using the hardware driver. The default method is the slowest, it cannot work in the background, but is compatible with all desktop apps."));
            // HoverImage registers KeyModifiers, which HoverText does not.
            builder.AddCustomAttributes(typeof(HoverImage), "KeyModifiers", new DescriptionAttribute("Enables you to add a key modifier. The following options are available: Alt, Ctrl, Shift, Win."));
            // HoverImage keeps DelayMS and DelayBefore.
            builder.AddCustomAttributes(typeof(HoverImage), "DelayMS", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            builder.AddCustomAttributes(typeof(HoverImage), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            // The ContinueOnError entry closes the HoverImage block.
            builder.AddCustomAttributes(typeof(HoverImage), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // FindImageMatches

            builder.AddCustomAttributes(typeof(FindImageMatches), "Matches", new DescriptionAttribute("The extracted images. This field supports only IEnumerable<UiElement> variables."));
            // FindImageMatches registers only Matches and ContinueOnError.
            builder.AddCustomAttributes(typeof(FindImageMatches), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // ImageFound

            builder.AddCustomAttributes(typeof(ImageFound), "Found", new DescriptionAttribute("Indicates if the image exists or not. The field supports only Boolean variables."));

            // WaitImageAppear

            builder.AddCustomAttributes(typeof(WaitImageAppear), "FoundElement", new DescriptionAttribute("The found UI element. This field supports only UiElement variables."));
            // WaitImageAppear registers only FoundElement and ContinueOnError.
            builder.AddCustomAttributes(typeof(WaitImageAppear), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // WaitImageVanish

            builder.AddCustomAttributes(typeof(WaitImageVanish), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // OnImageAppear
            builder.AddCustomAttributes(typeof(OnImageAppear), "FoundElement", new DescriptionAttribute("The resulted UI element that contains the specified image. This field supports only UiElement variables."));
            // OnImageAppear's ContinueOnError comes before its RepeatForever entry.
            builder.AddCustomAttributes(typeof(OnImageAppear), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // RepeatForever's text names True as the default. The value itself lives in the
            // activity class.
            builder.AddCustomAttributes(typeof(OnImageAppear), "RepeatForever", new DescriptionAttribute("Specifies if the activity continuously monitors the events. This field supports only boolean values (True, False). True - the block executes every time the specified image appears; this is the default value. False - the activity executes only one time."));

            // OnImageVanish
            builder.AddCustomAttributes(typeof(OnImageVanish), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            builder.AddCustomAttributes(typeof(OnImageVanish), "RepeatForever", new DescriptionAttribute("Specifies if the activity continuously monitors the events. This field supports only boolean values (True, False). True - the block executes every time the specified image appears; this is the default value. False - the activity executes only one time."));

            // LoadImage

            builder.AddCustomAttributes(typeof(LoadImage), "FileName", new DescriptionAttribute("The full path of the image you want to load, as a string. Note: All strings have to placed between quotation marks."));
            // LoadImage's Image is the output that receives the loaded image.
            builder.AddCustomAttributes(typeof(LoadImage), "Image", new DescriptionAttribute("The image to be loaded. Only Image variables are supported."));
            // The ContinueOnError entry closes the LoadImage block.
            builder.AddCustomAttributes(typeof(LoadImage), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // SaveImage

            builder.AddCustomAttributes(typeof(SaveImage), "FileName", new DescriptionAttribute("The full file path where you want to save the image, and its name. Note: All strings have to be placed between quotation marks."));
            // SaveImage's Image is the input written to disk.
            builder.AddCustomAttributes(typeof(SaveImage), "Image", new DescriptionAttribute("The image that you want to save to your disk. Only Image variables are supported."));
            // The ContinueOnError entry closes the SaveImage block.
            builder.AddCustomAttributes(typeof(SaveImage), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //BrowserScope

            builder.AddCustomAttributes(typeof(BrowserScope), "Selector", new DescriptionAttribute("Text property used to find a particular UI element when the activity is executed. It is actually a XML fragment specifying attributes of the GUI element you are looking for and of some of its parents."));
            // BrowserType's text lists IE, Firefox and Chrome. The same literal is used again for
            // OpenBrowser.
            builder.AddCustomAttributes(typeof(BrowserScope), "BrowserType", new DescriptionAttribute("Choose the type of browser you want to use. The following options are available: IE, Firefox, Chrome."));
            // SearchScope's text ties it to the Selector registered on the line above, by name
            // inside the string.
            builder.AddCustomAttributes(typeof(BrowserScope), "SearchScope", new DescriptionAttribute("The application window in which to search for the UI element defined by the Selector property."));
            // Browser is the existing browser to attach to. UiBrowser, a few lines down, is the
            // browser the activity returns.
            builder.AddCustomAttributes(typeof(BrowserScope), "Browser", new DescriptionAttribute("The existing browser variable that you want to attach to."));
            // BrowserScope carries its own TimeoutMS entry with the shared 30000 ms sentence.
            builder.AddCustomAttributes(typeof(BrowserScope), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // UiBrowser is BrowserScope's output. OpenBrowser registers a UiBrowser property with
            // different text.
            builder.AddCustomAttributes(typeof(BrowserScope), "UiBrowser", new DescriptionAttribute("The Browser variable returned by the activity."));
            // The ContinueOnError entry closes the BrowserScope block.
            builder.AddCustomAttributes(typeof(BrowserScope), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //CloseTab

            builder.AddCustomAttributes(typeof(CloseTab), "Browser", new DescriptionAttribute("The browser page that you want to close. This field supports only Browser variables."));
            // CloseTab's block holds Browser and ContinueOnError.
            builder.AddCustomAttributes(typeof(CloseTab), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //ExtractData
            builder.AddCustomAttributes(typeof(ExtractData), "ExtractMetadata", new DescriptionAttribute("An XML string that enables you to define what data to extract from the indicated web page."));
            // The text gives two cases: 0 means every element found is returned, and the default
            // is 100, so 50 would cap the output at 50 rows. Neither rule is applied here; this
            // line only attaches the sentence.
            builder.AddCustomAttributes(typeof(ExtractData), "MaxNumberOfResults", new DescriptionAttribute("The maximum number of results to be extracted. If the value is 0 all the identified elements are added to the output.  The default value is 100."));
            // DataTable is ExtractData's output. Several data table activities further down also
            // register a property named DataTable.
            builder.AddCustomAttributes(typeof(ExtractData), "DataTable", new DescriptionAttribute("The information extracted from the indicated web page. This field supports only DataTable variables."));
            // The text says NextLinkSelector is relative to ExistingUiElement, a property name
            // that is not registered anywhere in this method.
            builder.AddCustomAttributes(typeof(ExtractData), "NextLinkSelector", new DescriptionAttribute("The selector that identifies the link/button used to navigate to the next page. Should be relative to the ExistingUiElement property."));
            // DelayBetweenPagesMS is in milliseconds. Its text suggests raising it when pages load
            // slowly.
            builder.AddCustomAttributes(typeof(ExtractData), "DelayBetweenPagesMS", new DescriptionAttribute("The amount of time, in milliseconds, to wait until the next page is loaded. (If the loading time of the page is longer, this value should be higher.)"));

            // The ContinueOnError entry closes the ExtractData block.
            builder.AddCustomAttributes(typeof(ExtractData), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GoBack

            builder.AddCustomAttributes(typeof(GoBack), "Browser", new DescriptionAttribute("The browser in which you want to go back. This field supports only Browser variables."));
            // GoBack's block holds Browser and ContinueOnError.
            builder.AddCustomAttributes(typeof(GoBack), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GoForward

            builder.AddCustomAttributes(typeof(GoForward), "Browser", new DescriptionAttribute("The browser in which you want to go forward. This field supports only Browser variables."));
            // GoForward's block holds Browser and ContinueOnError.
            builder.AddCustomAttributes(typeof(GoForward), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GoHome
            builder.AddCustomAttributes(typeof(GoHome), "Browser", new DescriptionAttribute("The browser in which you want to go to the start page or home. This field supports only Browser variables."));
            // GoHome's block holds Browser and ContinueOnError.
            builder.AddCustomAttributes(typeof(GoHome), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //InjectJsScript
            builder.AddCustomAttributes(typeof(InjectJsScript), "ScriptCode", new DescriptionAttribute("The JavaScript code you want to run. You can write it here as a string, or add the full path of a .js file."));
            // InputParameter is the data passed into the script.
            builder.AddCustomAttributes(typeof(InjectJsScript), "InputParameter", new DescriptionAttribute("Input data for the JavaScript code."));
            // ScriptOutput is the string the script returns.
            builder.AddCustomAttributes(typeof(InjectJsScript), "ScriptOutput", new DescriptionAttribute("String result returned from JavaScript code. Note: All strings must be placed between quotation marks."));

            // The ContinueOnError entry closes the InjectJsScript block.
            builder.AddCustomAttributes(typeof(InjectJsScript), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //NavigateTo

            builder.AddCustomAttributes(typeof(NavigateTo), "Url", new DescriptionAttribute("The location of the web page to display"));
            // NavigateTo's Browser text limits it to Browser variables, in text only.
            builder.AddCustomAttributes(typeof(NavigateTo), "Browser", new DescriptionAttribute("The browser in which you want to navigate to the specified page. This field supports only Browser variables."));
            // The ContinueOnError entry closes the NavigateTo block.
            builder.AddCustomAttributes(typeof(NavigateTo), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //OpenBrowser
            builder.AddCustomAttributes(typeof(OpenBrowser), "Url", new DescriptionAttribute("The URL that you want to open in the specified browser."));
            // Private is registered only for OpenBrowser.
            builder.AddCustomAttributes(typeof(OpenBrowser), "Private", new DescriptionAttribute("Open a private/incognito session."));
            // NewSession is registered only for OpenBrowser.
            builder.AddCustomAttributes(typeof(OpenBrowser), "NewSession", new DescriptionAttribute("Starts a new session of the selected browser."));
            // Hidden is registered only for OpenBrowser.
            builder.AddCustomAttributes(typeof(OpenBrowser), "Hidden", new DescriptionAttribute("Open a hidden browser."));
            // The second copy of the BrowserType text, after BrowserScope's.
            builder.AddCustomAttributes(typeof(OpenBrowser), "BrowserType", new DescriptionAttribute("Choose the type of browser you want to use. The following options are available: IE, Firefox, Chrome."));
            // OpenBrowser's UiBrowser text is longer than BrowserScope's and is a separate
            // literal.
            builder.AddCustomAttributes(typeof(OpenBrowser), "UiBrowser", new DescriptionAttribute("The result of the activity as a UiBrowser object. Stores all the information regarding your browser session. Only Browser variables are supported."));
            // The ContinueOnError entry closes the OpenBrowser block.
            builder.AddCustomAttributes(typeof(OpenBrowser), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //RefreshBrowser

            builder.AddCustomAttributes(typeof(RefreshBrowser), "Browser", new DescriptionAttribute("The browser that you want to reload. Only Browser variables are supported."));
            // RefreshBrowser's block holds Browser and ContinueOnError.
            builder.AddCustomAttributes(typeof(RefreshBrowser), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));


            //SetWebAttribute

            builder.AddCustomAttributes(typeof(SetWebAttribute), "Attribute", new DescriptionAttribute("The name of the HTML attribute to be changed."));
            // Value's text asks for quoted strings and accepts only string variables, in text
            // only.
            builder.AddCustomAttributes(typeof(SetWebAttribute), "Value", new DescriptionAttribute("The value to be set to the specified attribute. Only string variables are supported. Note: All strings must be placed between quotation marks."));
            // SetWebAttribute uses DelayBefore and DelayAfter, like SetValue.
            builder.AddCustomAttributes(typeof(SetWebAttribute), "DelayBefore", new DescriptionAttribute("Delay time (in milliseconds) before the activity begins performing any operations. The default amount of time is 200 milliseconds."));
            builder.AddCustomAttributes(typeof(SetWebAttribute), "DelayAfter", new DescriptionAttribute("Delay time (in milliseconds) after executing the activity. The default amount of time is 300 milliseconds."));
            // The ContinueOnError entry closes the SetWebAttribute block.
            builder.AddCustomAttributes(typeof(SetWebAttribute), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //WindowScope

            builder.AddCustomAttributes(typeof(WindowScope), "Selector", new DescriptionAttribute("Text property used to find a particular UI element when the activity is executed. It is actually a XML fragment specifying attributes of the GUI element you are looking for and of some of its parents."));
            // WindowScope's SearchScope text is the same as BrowserScope's.
            builder.AddCustomAttributes(typeof(WindowScope), "SearchScope", new DescriptionAttribute("The application window in which to search for the UI element defined by the Selector property."));
            // Window is the window to attach to. ApplicationWindow, two lines down, is the window
            // found.
            builder.AddCustomAttributes(typeof(WindowScope), "Window", new DescriptionAttribute("The window to attach to. This field accepts only Window variables."));
            // WindowScope has its own TimeoutMS entry with the shared sentence.
            builder.AddCustomAttributes(typeof(WindowScope), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // The text says a set Window variable makes SearchScope and Selector ignored. That
            // precedence belongs to the activity.
            builder.AddCustomAttributes(typeof(WindowScope), "ApplicationWindow", new DescriptionAttribute("The found active window. This field supports only Window variables. When a Window variable is specified, SearchScope and Selector properties are ignored."));
            // The ContinueOnError entry closes the WindowScope block.
            builder.AddCustomAttributes(typeof(WindowScope), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //CloseWindow
            builder.AddCustomAttributes(typeof(CloseWindow), "UseWindow", new DescriptionAttribute("The window that you want to close. Only Window variables are supported."));
            // CloseWindow's TimeoutMS uses the shared 30000 ms sentence.
            builder.AddCustomAttributes(typeof(CloseWindow), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // CloseWindow gets its own Selector entry with the shared selector text.
            builder.AddCustomAttributes(typeof(CloseWindow), "Selector", new DescriptionAttribute("Text property used to find a particular UI element when the activity is executed. It is actually a XML fragment specifying attributes of the GUI element you are looking for and of some of its parents."));
            // WaitForReady's text lists None, Interactive and Complete. The same literal is
            // repeated on the Target base at the end.
            builder.AddCustomAttributes(typeof(CloseWindow), "WaitForReady", new DescriptionAttribute("Before performing the actions, wait for the target to become ready. The following options are available: None - does not wait for the target to be ready; Interactive - waits until only a part of the app is loaded; Complete - waits for the entire app to be loaded."));
            // The ContinueOnError entry closes the CloseWindow block.
            builder.AddCustomAttributes(typeof(CloseWindow), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GetActiveWindow
            builder.AddCustomAttributes(typeof(GetActiveWindow), "ApplicationWindow", new DescriptionAttribute("The found active window. This field supports only Window variables."));
            // GetActiveWindow's block holds ApplicationWindow and ContinueOnError.
            builder.AddCustomAttributes(typeof(GetActiveWindow), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //HideWindow
            builder.AddCustomAttributes(typeof(HideWindow), "Window", new DescriptionAttribute("The window that you want to hide. Only supports Window variables."));
            // HideWindow's block holds Window and ContinueOnError.
            builder.AddCustomAttributes(typeof(HideWindow), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));


            //MaximizeWindow
            builder.AddCustomAttributes(typeof(MaximizeWindow), "Window", new DescriptionAttribute("The window that you want to maximize. Only supports Window variables."));
            // MaximizeWindow's block holds Window and ContinueOnError.
            builder.AddCustomAttributes(typeof(MaximizeWindow), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //MinimizeWindow
            builder.AddCustomAttributes(typeof(MinimizeWindow), "Window", new DescriptionAttribute("The window that you want to minimize. Only supports Window variables."));
            // MinimizeWindow's block holds Window and ContinueOnError.
            builder.AddCustomAttributes(typeof(MinimizeWindow), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //MoveWindow
            builder.AddCustomAttributes(typeof(MoveWindow), "X", new DescriptionAttribute("The new X position of the window. Positive and negative integers are supported."));
            // Y takes positive or negative integers, as described. This method checks no bounds.
            builder.AddCustomAttributes(typeof(MoveWindow), "Y", new DescriptionAttribute("The new Y position of the window. Positive and negative integers are supported."));
            // The Width text also allows negative integers, stated in text only.
            builder.AddCustomAttributes(typeof(MoveWindow), "Width", new DescriptionAttribute("The new width of the window. Positive and negative integers are supported."));
            // The Height text has a double space before its second sentence. The string is stored
            // as written.
            builder.AddCustomAttributes(typeof(MoveWindow), "Height", new DescriptionAttribute("The new height of the window.  Positive and negative integers are supported."));
            // MoveWindow's Window text covers both moving and resizing.
            builder.AddCustomAttributes(typeof(MoveWindow), "Window", new DescriptionAttribute("The window that you want to move and/or resize. This field supports only Window variables."));
            // The ContinueOnError entry closes the MoveWindow block.
            builder.AddCustomAttributes(typeof(MoveWindow), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //RestoreWindow
            builder.AddCustomAttributes(typeof(RestoreWindow), "Window", new DescriptionAttribute("The window that you want to restore. This field only supports Windows variables."));
            // RestoreWindow's block holds Window and ContinueOnError.
            builder.AddCustomAttributes(typeof(RestoreWindow), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //ShowWindow
            builder.AddCustomAttributes(typeof(ShowWindow), "Window", new DescriptionAttribute("The window that you want to display and activate. Only Windows variables are supported."));
            // ShowWindow's block holds Window and ContinueOnError.
            builder.AddCustomAttributes(typeof(ShowWindow), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //ClickTrigger
            builder.AddCustomAttributes(typeof(ClickTrigger), "IncludeChildren", new DescriptionAttribute("When selected, the children of the specified UI element are also monitored. By default, this check box is selected."));
            // ClickTrigger's MouseButton text is the shared left-button-default sentence.
            builder.AddCustomAttributes(typeof(ClickTrigger), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // ClippingRegion's text allows positive and negative pixel offsets. The Target base
            // entry at the end has almost the same wording.
            builder.AddCustomAttributes(typeof(ClickTrigger), "ClippingRegion", new DescriptionAttribute("Defines the clipping rectangle, in pixels,  relative to the UiElement, in the following directions: left, top, right, bottom. It supports both positive and negative numbers, and only Region variables."));
            // ClickTrigger has its own Selector entry with the shared selector text.
            builder.AddCustomAttributes(typeof(ClickTrigger), "Selector", new DescriptionAttribute("Text property used to find a particular UI element when the activity is executed. It is actually a XML fragment specifying attributes of the GUI element you are looking for and of some of its parents."));
            // EventType's text names asynchronous as the default.
            builder.AddCustomAttributes(typeof(ClickTrigger), "EventType", new DescriptionAttribute("Specifies whether the event notification is synchronous or asynchronous, by choosing the option from a drop-down list. By default, asynchronous is selected."));
            // The BlockEvent text says blocking works only when EventType is synchronous. This
            // method does not check the two together.
            builder.AddCustomAttributes(typeof(ClickTrigger), "BlockEvent", new DescriptionAttribute("When selected, the click is blocked from acting on the indicated UI element. By default, this check box is not selected. Note: This option only works when the EventType is set to synchronous."));
            // The triggers use the "Adds a selected key modifier" wording, not the "Enables you to
            // add" wording of the action activities.
            builder.AddCustomAttributes(typeof(ClickTrigger), "KeyModifiers", new DescriptionAttribute("Adds a selected key modifier to the activity. The following options are available: Alt, Ctrl, Shift, Win."));
            //KeyPress
            builder.AddCustomAttributes(typeof(KeyPressTrigger), "Key", new DescriptionAttribute("The key that is monitored. Special keys are supported and you can select them from the activity drop-down list."));
            // KeyPressTrigger's IncludeChildren text is the same as ClickTrigger's, default
            // selected.
            builder.AddCustomAttributes(typeof(KeyPressTrigger), "IncludeChildren", new DescriptionAttribute("When selected, the children of the specified UI element are also monitored. By default, this check box is selected."));
            // KeyPressTrigger gets its own Selector entry.
            builder.AddCustomAttributes(typeof(KeyPressTrigger), "Selector", new DescriptionAttribute("Text property used to find a particular UI element when the activity is executed. It is actually a XML fragment specifying attributes of the GUI element you are looking for and of some of its parents."));
            // KeyPressTrigger's EventType text is the same as ClickTrigger's.
            builder.AddCustomAttributes(typeof(KeyPressTrigger), "EventType", new DescriptionAttribute("Specifies whether the event notification is synchronous or asynchronous, by choosing the option from a drop-down list. By default, asynchronous is selected."));
            // This BlockEvent text refers to a key press instead of a click, with the same
            // synchronous-only condition.
            builder.AddCustomAttributes(typeof(KeyPressTrigger), "BlockEvent", new DescriptionAttribute("When selected, the key press is blocked from acting on the indicated UI element. By default, this check box is not selected. Note: This option only works when the EventType is set to synchronous."));
            // The KeyModifiers entry closes the KeyPressTrigger block.
            builder.AddCustomAttributes(typeof(KeyPressTrigger), "KeyModifiers", new DescriptionAttribute("Adds a selected key modifier to the activity. The following options are available: Alt, Ctrl, Shift, Win."));
            //ClickImageTrigger

            builder.AddCustomAttributes(typeof(ClickImageTrigger), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // ClickImageTrigger's ClippingRegion text is the same as ClickTrigger's.
            builder.AddCustomAttributes(typeof(ClickImageTrigger), "ClippingRegion", new DescriptionAttribute("Defines the clipping rectangle, in pixels,  relative to the UiElement, in the following directions: left, top, right, bottom. It supports both positive and negative numbers, and only Region variables."));
            // ClickImageTrigger gets its own Selector entry.
            builder.AddCustomAttributes(typeof(ClickImageTrigger), "Selector", new DescriptionAttribute("Text property used to find a particular UI element when the activity is executed. It is actually a XML fragment specifying attributes of the GUI element you are looking for and of some of its parents."));
            // EventType for ClickImageTrigger defaults to asynchronous, as described.
            builder.AddCustomAttributes(typeof(ClickImageTrigger), "EventType", new DescriptionAttribute("Specifies whether the event notification is synchronous or asynchronous, by choosing the option from a drop-down list. By default, asynchronous is selected."));
            // This BlockEvent text refers to the image and gives no default, unlike the other
            // triggers.
            builder.AddCustomAttributes(typeof(ClickImageTrigger), "BlockEvent", new DescriptionAttribute("When selected, the click is blocked from acting on the indicated image. Note: This option only works when the EventType is set to synchronous."));
            // The KeyModifiers entry closes the ClickImageTrigger block.
            builder.AddCustomAttributes(typeof(ClickImageTrigger), "KeyModifiers", new DescriptionAttribute("Adds a selected key modifier to the activity. The following options are available: Alt, Ctrl, Shift, Win."));
            //SystemTrigger

            builder.AddCustomAttributes(typeof(SystemTrigger), "TriggerInput", new DescriptionAttribute("Specifies the system-wide action to monitor. The following options are available: Mouse, Keyboard. Note: You can select both."));
            // EventMode's text lists EVENT_FORWARD and EVENT_BLOCK and names EVENT_FORWARD as the
            // default. HotkeyTrigger and MouseTrigger register the same property name.
            builder.AddCustomAttributes(typeof(SystemTrigger), "EventMode", new DescriptionAttribute("Specifies whether or not the key press or click are blocked from acting on UI elements. The following options are available: EVENT_FORWARD, EVENT_BLOCK. By default, EVENT_FORWARD is selected."));
            //HotkeyTrigger
            builder.AddCustomAttributes(typeof(HotkeyTrigger), "Key", new DescriptionAttribute("The key that is monitored. Special keys are supported and you can select them from the activity drop-down list."));
            // HotkeyTrigger's EventMode text mentions only key presses.
            builder.AddCustomAttributes(typeof(HotkeyTrigger), "EventMode", new DescriptionAttribute("Specifies whether or not the key press is blocked from acting on UI elements. The following options are available: EVENT_FORWARD, EVENT_BLOCK. By default, EVENT_FORWARD is selected."));
            // HotkeyTrigger's KeyModifiers uses the trigger wording.
            builder.AddCustomAttributes(typeof(HotkeyTrigger), "KeyModifiers", new DescriptionAttribute("Adds a selected key modifier to the activity. The following options are available: Alt, Ctrl, Shift, Win."));
            // UseWindowsHotKey is registered only for HotkeyTrigger.
            builder.AddCustomAttributes(typeof(HotkeyTrigger), "UseWindowsHotKey", new DescriptionAttribute("If this check box is selected, the hotkey is executed by sending a specific message to the target application. Otherwise, the default method simulates the hotkey, by using the hardware driver."));

            // MouseTrigger's block has no heading comment. Its MouseButton entry uses the shared
            // text.
            builder.AddCustomAttributes(typeof(MouseTrigger), "MouseButton", new DescriptionAttribute("The mouse button (left, right, middle) used for the click action. By default, the left mouse button is selected."));
            // MouseTrigger's EventMode text is the same as SystemTrigger's.
            builder.AddCustomAttributes(typeof(MouseTrigger), "EventMode", new DescriptionAttribute("Specifies whether or not the key press or click are blocked from acting on UI elements. The following options are available: EVENT_FORWARD, EVENT_BLOCK. By default, EVENT_FORWARD is selected."));
            // The KeyModifiers entry closes the MouseTrigger block.
            builder.AddCustomAttributes(typeof(MouseTrigger), "KeyModifiers", new DescriptionAttribute("Adds a selected key modifier to the activity. The following options are available: Alt, Ctrl, Shift, Win."));

            //Monitor Events
            builder.AddCustomAttributes(typeof(MonitorEvents), "RepeatForever", new DescriptionAttribute("This field supports only boolean values (True, False). True - the block executes every time the trigger is activated; this is the default value. False - the activity executes only one time."));
            // The ContinueOnError entry closes the MonitorEvents block.
            builder.AddCustomAttributes(typeof(MonitorEvents), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            //GetSourceElement

            builder.AddCustomAttributes(typeof(GetSourceElement), "UiElement", new DescriptionAttribute("The UI element on which the action of a trigger has been executed. Only UiElement variables are supported."));

            //AppendLine

            builder.AddCustomAttributes(typeof(AppendLine), "FileName", new DescriptionAttribute("The path of the file. If the path is not full, the file is created in the project folder."));
            // AppendLine's Text is the text added to the file.
            builder.AddCustomAttributes(typeof(AppendLine), "Text", new DescriptionAttribute("The text to be appended to the file."));
            //CopyFile
            builder.AddCustomAttributes(typeof(CopyFile), "Path", new DescriptionAttribute("The path of the file to be copied."));
            // Destination is where CopyFile places the copy.
            builder.AddCustomAttributes(typeof(CopyFile), "Destination", new DescriptionAttribute("The destination path where the file is to be copied."));
            // CopyFile's ContinueOnError sits between Destination and Overwrite. The order makes
            // no difference.
            builder.AddCustomAttributes(typeof(CopyFile), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // The Overwrite text is the same as MoveFile's.
            builder.AddCustomAttributes(typeof(CopyFile), "Overwrite", new DescriptionAttribute("When checked, overwrites the files in the destination folder with the file that is to be copied."));


            // CreateDirectory
            builder.AddCustomAttributes(typeof(CreateDirectory), "Path", new DescriptionAttribute("The full path of the directory to be created."));
            // CreateDirectory's block holds Path and ContinueOnError.
            builder.AddCustomAttributes(typeof(CreateDirectory), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));


            //CreateFile
            builder.AddCustomAttributes(typeof(CreateFile), "Path", new DescriptionAttribute("The full path of the file to be created."));
            // CreateFile registers Name apart from Path. The texts describe both as parts of the
            // file to create.
            builder.AddCustomAttributes(typeof(CreateFile), "Name", new DescriptionAttribute("The name of the file to be created."));
            // The ContinueOnError entry closes the CreateFile block.
            builder.AddCustomAttributes(typeof(CreateFile), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));


            //Delete
            builder.AddCustomAttributes(typeof(Delete), "Path", new DescriptionAttribute("The path of the file or directory to be permanently deleted."));
            // Delete's block holds Path and ContinueOnError.
            builder.AddCustomAttributes(typeof(Delete), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));


            //FileChangeTrigger
            builder.AddCustomAttributes(typeof(FileChangeTrigger), "Path", new DescriptionAttribute("The path of the file to be watched for changes."));
            // FileName narrows FileChangeTrigger to one file within Path.
            builder.AddCustomAttributes(typeof(FileChangeTrigger), "FileName", new DescriptionAttribute("The name of the file to be watched for changes."));
            // NotifyFilters is described as a bitwise combination of filters.
            builder.AddCustomAttributes(typeof(FileChangeTrigger), "NotifyFilters", new DescriptionAttribute("A bitwise combination of filters that are to be watched for changes."));
            // ChangeType is the kind of change to watch for.
            builder.AddCustomAttributes(typeof(FileChangeTrigger), "ChangeType", new DescriptionAttribute("The type of changes to be watched for."));
            // IncludeSubdirectories is the last FileChangeTrigger entry.
            builder.AddCustomAttributes(typeof(FileChangeTrigger), "IncludeSubdirectories", new DescriptionAttribute("Specifies whether to include subdirectories of the specified location."));

            //MoveFile
            builder.AddCustomAttributes(typeof(MoveFile), "Path", new DescriptionAttribute("The path of the file or directory to be moved."));
            // MoveFile's Destination text covers both files and directories.
            builder.AddCustomAttributes(typeof(MoveFile), "Destination", new DescriptionAttribute("The destination path where the file or directory is to be moved."));
            // This Overwrite text says "copied" even though this is MoveFile; it is the same
            // literal wording as CopyFile's.
            builder.AddCustomAttributes(typeof(MoveFile), "Overwrite", new DescriptionAttribute("When checked, overwrites the files in the destination folder with the file that is to be copied."));
            // The ContinueOnError entry closes the MoveFile block.
            builder.AddCustomAttributes(typeof(MoveFile), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));


            //PathExists
            builder.AddCustomAttributes(typeof(PathExists), "Path", new DescriptionAttribute("The full path to be checked."));
            // PathType says whether the path is checked as a file or a folder.
            builder.AddCustomAttributes(typeof(PathExists), "PathType", new DescriptionAttribute("Specifies if the path points to a document or a file."));
            // Exists is PathExists's output.
            builder.AddCustomAttributes(typeof(PathExists), "Exists", new DescriptionAttribute("States if the document or file was found."));


            //ReadTextFile
            builder.AddCustomAttributes(typeof(ReadTextFile), "FileName", new DescriptionAttribute("The path of the file to be read."));
            // Content is ReadTextFile's output string.
            builder.AddCustomAttributes(typeof(ReadTextFile), "Content", new DescriptionAttribute("The extracted text from the file stored into a string variable."));

            //WriteTextFile
            builder.AddCustomAttributes(typeof(WriteTextFile), "FileName", new DescriptionAttribute("The path of the file to write to."));
            // WriteTextFile's Text is the text written into the file.
            builder.AddCustomAttributes(typeof(WriteTextFile), "Text", new DescriptionAttribute("The text to be written into the file."));

            //GetFromClipboard

            builder.AddCustomAttributes(typeof(GetFromClipboard), "Result", new DescriptionAttribute("The data retrieved from the clipboard."));
            // GetFromClipboard's TimeoutMS uses the shared 30000 ms sentence.
            builder.AddCustomAttributes(typeof(GetFromClipboard), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // The ContinueOnError entry closes the GetFromClipboard block.
            builder.AddCustomAttributes(typeof(GetFromClipboard), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));


            //SetToClipboard
            builder.AddCustomAttributes(typeof(SetToClipboard), "Text", new DescriptionAttribute("The text to be copied to the clipboard."));
            // SetToClipboard's block holds Text and ContinueOnError.
            builder.AddCustomAttributes(typeof(SetToClipboard), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //CopySelectedText
            builder.AddCustomAttributes(typeof(CopySelectedText), "SendWindowMessages", new DescriptionAttribute("If this check box is selected, the copy command is executed by sending a specific message to the target application. This input method is faster and works in the background. By default, this check box is not selected. If the check box is not selected, the default method performs the hover by using the hardware driver. The default method is the slowest, it cannot work in the background, but is compatible with all desktop apps."));
            // CopySelectedText's Result text is the same as GetFromClipboard's.
            builder.AddCustomAttributes(typeof(CopySelectedText), "Result", new DescriptionAttribute("The data retrieved from the clipboard."));
            // CopySelectedText's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(CopySelectedText), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // The ContinueOnError entry closes the CopySelectedText block.
            builder.AddCustomAttributes(typeof(CopySelectedText), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //CloseApplication
            builder.AddCustomAttributes(typeof(CloseApplication), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //OpenApplication
            builder.AddCustomAttributes(typeof(OpenApplication), "Selector", new DescriptionAttribute("Text property used to find a particular UI element when the activity is executed. It is actually a XML fragment specifying attributes of the GUI element you are looking for and of some of its parents."));
            // OpenApplication's FileName asks for the full path to the executable, in quotes.
            builder.AddCustomAttributes(typeof(OpenApplication), "FileName", new DescriptionAttribute("The full file path where you can find the executable file of the application to be opened. Note: All strings have to be placed between quotation marks."));
            // Arguments are passed to the application at startup. StartProcess uses the same text.
            builder.AddCustomAttributes(typeof(OpenApplication), "Arguments", new DescriptionAttribute("The parameters that can be passed to the application at startup."));
            // OpenApplication has its own TimeoutMS entry.
            builder.AddCustomAttributes(typeof(OpenApplication), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // ApplicationWindow is OpenApplication's output. GetActiveWindow uses the same text.
            builder.AddCustomAttributes(typeof(OpenApplication), "ApplicationWindow", new DescriptionAttribute("The found active window. This field supports only Window variables."));
            // WorkingDirectory accepts string variables only, stated in text only.
            builder.AddCustomAttributes(typeof(OpenApplication), "WorkingDirectory", new DescriptionAttribute("Path of the current working directory. This field accepts only string variables. Note: All string variables must be placed between quotes."));
            // The ContinueOnError entry closes the OpenApplication block.
            builder.AddCustomAttributes(typeof(OpenApplication), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));


            //StartProcess
            builder.AddCustomAttributes(typeof(StartProcess), "FileName", new DescriptionAttribute("The full file path where you can find the executable file of the application to be opened. Note: All strings have to be placed between quotation marks."));
            // StartProcess's Arguments text is the same literal as OpenApplication's.
            builder.AddCustomAttributes(typeof(StartProcess), "Arguments", new DescriptionAttribute("The parameters that can be passed to the application at startup."));
            // StartProcess's WorkingDirectory text is the same as OpenApplication's.
            builder.AddCustomAttributes(typeof(StartProcess), "WorkingDirectory", new DescriptionAttribute("Path of the current working directory. This field accepts only string variables. Note: All string variables must be placed between quotes."));
            // The ContinueOnError entry closes the StartProcess block.
            builder.AddCustomAttributes(typeof(StartProcess), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GetProcesses
            builder.AddCustomAttributes(typeof(GetProcesses), "Processes", new DescriptionAttribute("A collection of Process objects representing the running processes within the current Windows Session."));
            // GetProcesses' block holds Processes and ContinueOnError.
            builder.AddCustomAttributes(typeof(GetProcesses), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //KillProcess
            builder.AddCustomAttributes(typeof(KillProcess), "ProcessName", new DescriptionAttribute("The name of the process to be closed."));
            // Process is a second way to name the process to close, next to ProcessName.
            builder.AddCustomAttributes(typeof(KillProcess), "Process", new DescriptionAttribute("A Process type object describing the process to be closed."));
            // The ContinueOnError entry closes the KillProcess block.
            builder.AddCustomAttributes(typeof(KillProcess), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //GetPassword
            builder.AddCustomAttributes(typeof(GetPassword), "Password", new DescriptionAttribute("The password to be encrypted."));
            // Result is GetPassword's output, described as a string.
            builder.AddCustomAttributes(typeof(GetPassword), "Result", new DescriptionAttribute("The encrypted password as a string."));

            //GetEnvironmentFolder
            builder.AddCustomAttributes(typeof(GetEnvironmentFolder), "SpecialFolder", new DescriptionAttribute("The SpecialFolder whose path is to be retrieved."));
            // FolderPath is GetEnvironmentFolder's output.
            builder.AddCustomAttributes(typeof(GetEnvironmentFolder), "FolderPath", new DescriptionAttribute("The full folder path of the selected SpecialFolder."));

            //GetEnvironmentVariable

            builder.AddCustomAttributes(typeof(GetEnvironmentVariable), "Variable", new DescriptionAttribute("The name of the environment variable whose value is to be retrieved."));
            // VariableValue is GetEnvironmentVariable's output.
            builder.AddCustomAttributes(typeof(GetEnvironmentVariable), "VariableValue", new DescriptionAttribute("The value of the selected environment variable."));

            //InvokePowerShell
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "Parameters", new DescriptionAttribute("A dictionary of PowerShell command parameters."));
            // The PowerShellVariables text describes In, Out and In/Out variables. Their handling
            // is outside this method.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "PowerShellVariables", new DescriptionAttribute("A dictionary of named objects that represent variables used within the current session of the command. A PowerShell command can retrieve information from IN and In/Out variables and can set Out variables."));

            // CommandText is the command or script text, with IsScript two lines down saying which
            // of the two it is.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "CommandText", new DescriptionAttribute("The PowerShell command that is to be executed."));
            // The Input text says it can take the output of another InvokePowerShell activity,
            // which lets calls be chained.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "Input", new DescriptionAttribute("A collection of PSObjects that are passed to the writer of the pipeline used to execute the command. Can be the output of another InvokePowerShell activity."));
            // IsScript says whether CommandText is treated as a script.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "IsScript", new DescriptionAttribute("Specifies if the command text is a script."));
            // Output is described as a collection of TypeArgument objects, tying it to the
            // TypeArgument entry below.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "Output", new DescriptionAttribute("A collection of TypeArgument objects returned by the execution of the command. Can be used to pipe several InvokePowerShell activities."));
            // TypeArgument is a member name given as a string on the open generic
            // InvokePowerShell<>. Like every string here, it is not checked against the class's
            // members.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "TypeArgument", new DescriptionAttribute("Sets the type of the output variable."));
            // The ContinueOnError entry closes the InvokePowerShell block.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // VB - UserInteraction
            //Callout
            builder.AddCustomAttributes(typeof(Callout), "Title", new DescriptionAttribute("The title of the pop-up."));
            // Content is the body text of the pop-up.
            builder.AddCustomAttributes(typeof(Callout), "Content", new DescriptionAttribute("The text in the body of the pop-up."));
            // The Timer text says the pop-up stays open by default. That default is set outside
            // this method.
            builder.AddCustomAttributes(typeof(Callout), "Timer", new DescriptionAttribute("Duration until the pop-up is automatically closed. By default, the pop-up does not close."));
            // The ContinueOnError entry closes the Callout block.
            builder.AddCustomAttributes(typeof(Callout), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            //InputDialog
            builder.AddCustomAttributes(typeof(InputDialog), "Title", new DescriptionAttribute("The title of the input dialog."));
            // Label is the text of the input field.
            builder.AddCustomAttributes(typeof(InputDialog), "Label", new DescriptionAttribute("The label of the form field."));
            // The text maps the array length to a control: 1 element shows a text box, 2 or 3 show
            // radio buttons, and 4 or more show a combo box, so a 3-item array gives radio
            // buttons. That mapping is applied elsewhere; this line only records it.
            builder.AddCustomAttributes(typeof(InputDialog), "Options", new DescriptionAttribute("An array of options to chose from. If set to contain only one element, a textbox appears to write text. If set to contain 2 or 3 elements, they appear as radio buttons to select from. If set to contain more than 3 items, they appear as a combo box to select from. This field supports only String Array variables."));
            // IsPassword says whether the input is treated as a password.
            builder.AddCustomAttributes(typeof(InputDialog), "IsPassword", new DescriptionAttribute("Specifies if the input value should be treated as a password."));
            // Result is the value the user entered.
            builder.AddCustomAttributes(typeof(InputDialog), "Result", new DescriptionAttribute("The value inserted by the user in the input dialog."));

            //MessageBox
            builder.AddCustomAttributes(typeof(MessageBox), "Text", new DescriptionAttribute("The text to be displayed in the message box."));
            // Buttons chooses which buttons the message box shows.
            builder.AddCustomAttributes(typeof(MessageBox), "Buttons", new DescriptionAttribute("Specifies which buttons to be displayed in the message box."));
            // Caption is the dialog title.
            builder.AddCustomAttributes(typeof(MessageBox), "Caption", new DescriptionAttribute("The title of the message box dialog."));
            // TopMost brings the message box to the front.
            builder.AddCustomAttributes(typeof(MessageBox), "TopMost", new DescriptionAttribute("If selected, always brings the message box to the foreground."));
            // The ChosenButton text lists Ok, Yes, No or Cancel as the possible strings. This
            // method does not produce them.
            builder.AddCustomAttributes(typeof(MessageBox), "ChosenButton", new DescriptionAttribute("A string representing the pressed button in the message box dialog. It can be : Ok, Yes, No or Cancel"));

            //SelectFile

            builder.AddCustomAttributes(typeof(SelectFile), "Filter", new DescriptionAttribute("The filter for the file dialog."));
            // SelectedFile is SelectFile's output.
            builder.AddCustomAttributes(typeof(SelectFile), "SelectedFile", new DescriptionAttribute("The full path of the selected file."));

            //SelectFolder
            builder.AddCustomAttributes(typeof(SelectFolder), "SelectedFolder", new DescriptionAttribute("The full path of the selected folder."));


            // VB.Text
            //IsMatch
            builder.AddCustomAttributes(typeof(IsMatch), "Pattern", new DescriptionAttribute("The regular expression pattern to match."));
            // Input is the string searched by IsMatch.
            builder.AddCustomAttributes(typeof(IsMatch), "Input", new DescriptionAttribute("The string to be searched for matches."));
            // IsMatch's RegexOption text describes a bitwise combination of options.
            builder.AddCustomAttributes(typeof(IsMatch), "RegexOption", new DescriptionAttribute("A bitwise combination of the enumeration values that specify options for matching."));
            // IsMatch's Result is a boolean.
            builder.AddCustomAttributes(typeof(IsMatch), "Result", new DescriptionAttribute("A boolean variable that is true if the regular expression finds a match, false otherwise."));

            //Matches

            builder.AddCustomAttributes(typeof(Matches), "Pattern", new DescriptionAttribute("The regular expression pattern to match."));
            // Input is the string searched by Matches.
            builder.AddCustomAttributes(typeof(Matches), "Input", new DescriptionAttribute("The string to be searched for matches."));
            // Matches' RegexOption text is the same as IsMatch's.
            builder.AddCustomAttributes(typeof(Matches), "RegexOption", new DescriptionAttribute("A bitwise combination of the enumeration values that specify options for matching."));
            // Result is the collection of matches.
            builder.AddCustomAttributes(typeof(Matches), "Result", new DescriptionAttribute("The collection of found matches."));

            //Replace
            builder.AddCustomAttributes(typeof(Replace), "Pattern", new DescriptionAttribute("The regular expression pattern to match."));
            // Replace's Input text calls it the string to be replaced.
            builder.AddCustomAttributes(typeof(Replace), "Input", new DescriptionAttribute("The string to be replaced."));
            // This RegexOption text is shorter than the IsMatch and Matches versions.
            builder.AddCustomAttributes(typeof(Replace), "RegexOption", new DescriptionAttribute("A list of specific options for matching."));
            // Replacement is registered only for Replace.
            builder.AddCustomAttributes(typeof(Replace), "Replacement", new DescriptionAttribute("The replacement string."));
            // Result is the new string with each match replaced.
            builder.AddCustomAttributes(typeof(Replace), "Result", new DescriptionAttribute("A new string that is identical to the input string, except that a replacement string takes the place of each matched string."));


            // CollectionsVB

            // GetRowItem
            builder.AddCustomAttributes(typeof(GetRowItem), "Row", new DescriptionAttribute("The DataRow object from which a value is to be retrieved."));
            // ColumnIndex is the fallback when neither Column nor ColumnName is set, according to
            // the texts on the next two lines.
            builder.AddCustomAttributes(typeof(GetRowItem), "ColumnIndex", new DescriptionAttribute("The index of the column whose value is to be retrieved from the DataRow."));
            // The text says ColumnName overrides ColumnIndex.
            builder.AddCustomAttributes(typeof(GetRowItem), "ColumnName", new DescriptionAttribute("The name of the column whose value is to be retrieved from the DataRow. If this property is set, then the ColumnIndex property is ignored."));
            // The text says Column overrides both ColumnName and ColumnIndex: if all three are
            // set, only Column is used. That precedence is applied elsewhere.
            builder.AddCustomAttributes(typeof(GetRowItem), "Column", new DescriptionAttribute("The DataColumn object whose value is to be retrieved from the DataRow. If this property is set, the ColumnName and ColumnIndex properties are ignored."));
            // Value is GetRowItem's output.
            builder.AddCustomAttributes(typeof(GetRowItem), "Value", new DescriptionAttribute("The column value from the specified DataRow."));

            //AddDataColumn
            builder.AddCustomAttributes(typeof(AddDataColumn<>), "DataTable", new DescriptionAttribute("The DataTable object to which the column is to be added."));
            // The text says setting Column makes the Options category properties ignored. Those
            // are the following entries from ColumnName to MaxLength.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), "Column", new DescriptionAttribute("A DataColumn object that is to be appended to the column collection of the DataTable. If this property is set, all of the properties under the Options category are ignored."));
            // ColumnName is the name of the new column.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), "ColumnName", new DescriptionAttribute("The name of the new column."));
            // AutoIncrement says whether the column's value increments automatically for each new
            // row.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), "AutoIncrement", new DescriptionAttribute("Specifies if the value of the column increments automatically when a new row is added."));
            // Unique requires every row's value in the new column to be different.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), "Unique", new DescriptionAttribute("Specifies that the values in each row of the new column must be unique."));
            // DefaultValue must match the type given by the class's type argument, as the text
            // says. That check is not made here.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), "DefaultValue", new DescriptionAttribute("Specifies the default value for the new column when creating new rows. The value must be of the type stated by the TypeArgument property."));
            // AllowDBNull is described in text only.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), "AllowDBNull", new DescriptionAttribute("Specifies whether new values are allowed in the new column for rows that belong to the table."));
            // MaxLength is the last AddDataColumn<> entry.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), "MaxLength", new DescriptionAttribute("Specifies the maximum length for each row of the new column."));

            //AddDataRow
            builder.AddCustomAttributes(typeof(AddDataRow), "DataTable", new DescriptionAttribute("The DataTable object to which the row is to be added."));
            // The text says DataRow overrides ArrayRow when both are set.
            builder.AddCustomAttributes(typeof(AddDataRow), "DataRow", new DescriptionAttribute("The DataRow object to be added to the DataTable. If this property is set, then the ArrayRow property is ignored"));
            // The text says each array item's type should match its column's type. This method
            // checks no types.
            builder.AddCustomAttributes(typeof(AddDataRow), "ArrayRow", new DescriptionAttribute("An array of objects to be added to the DataTable. The type of each object should map to the type of its corresponding column in the datatable"));

            //BuildDataTable
            builder.AddCustomAttributes(typeof(BuildDataTable), "DataTable", new DescriptionAttribute("The built DataTable."));

            //ClearDataTable
            builder.AddCustomAttributes(typeof(ClearDataTable), "DataTable", new DescriptionAttribute("The DataTable object to be cleared of all data."));

            //ForEachRow
            builder.AddCustomAttributes(typeof(ForEachRow), "DataTable", new DescriptionAttribute("The DataTable object for which an action is to be executed once for each row."));

            //MergeDataTable
            builder.AddCustomAttributes(typeof(MergeDataTable), "Destination", new DescriptionAttribute("The DataTable object to which the source DataTable is merged."));
            // Source is the table merged into Destination.
            builder.AddCustomAttributes(typeof(MergeDataTable), "Source", new DescriptionAttribute("The DataTable object to be added to the destination DataTable."));
            // MissingSchemaAction sets what happens to columns that exist only in the source.
            builder.AddCustomAttributes(typeof(MergeDataTable), "MissingSchemaAction", new DescriptionAttribute("Specifies the action to take when merging the two DataTables."));

            //OutputDataTable
            builder.AddCustomAttributes(typeof(OutputDataTable), "Text", new DescriptionAttribute("The output of the DataTable as a string."));
            // OutputDataTable's DataTable is the input written to the string.
            builder.AddCustomAttributes(typeof(OutputDataTable), "DataTable", new DescriptionAttribute("The DataTable object to be written into a string."));

            //RemoveDataColumn
            builder.AddCustomAttributes(typeof(RemoveDataColumn), "DataTable", new DescriptionAttribute("The DataTable object from which the column is to be removed."));
            // RemoveDataColumn's ColumnIndex is its lowest-priority selector, according to the
            // next two texts.
            builder.AddCustomAttributes(typeof(RemoveDataColumn), "ColumnIndex", new DescriptionAttribute("The index of the column to be removed from the column collection of the DataTable."));
            // ColumnName overrides ColumnIndex, as the text says.
            builder.AddCustomAttributes(typeof(RemoveDataColumn), "ColumnName", new DescriptionAttribute("The name of the column to be removed from the column collection of the DataTable. If this property is set then the ColumnIndex property is ignored."));
            // Column overrides both ColumnName and ColumnIndex, the same order as GetRowItem.
            builder.AddCustomAttributes(typeof(RemoveDataColumn), "Column", new DescriptionAttribute("A DataColumn object to be removed from the column collection of the DataTable. If this property is set the ColumnName and ColumnIndex properties are ignored"));

            //RemoveDataRow
            builder.AddCustomAttributes(typeof(RemoveDataRow), "DataTable", new DescriptionAttribute("The DataTable object from which the row is removed."));
            // RowIndex is one way to pick the row to remove.
            builder.AddCustomAttributes(typeof(RemoveDataRow), "RowIndex", new DescriptionAttribute("The index of the row to be removed."));
            // Row is the other way to pick the row to remove.
            builder.AddCustomAttributes(typeof(RemoveDataRow), "Row", new DescriptionAttribute("The DataRow object which is to be removed."));

            // Diagnostics

            builder.AddCustomAttributes(typeof(RemoveLogFields), "Fields", new DescriptionAttribute("The collection of string arguments to be removed from subsequent log lines."));
            // AddLogFields' Fields text mirrors RemoveLogFields' text on the line above.
            builder.AddCustomAttributes(typeof(AddLogFields), "Fields", new DescriptionAttribute("The collection of string arguments to be added to every subsequent log line."));

            // Comment's Text is the displayed comment.
            builder.AddCustomAttributes(typeof(Comment), "Text", new DescriptionAttribute("The text displayed as a comment."));
            // The Message text ties display to the Level chosen on the next line.
            builder.AddCustomAttributes(typeof(LogMessage), "Message", new DescriptionAttribute("The message you want to log. Depending on the option selected from the Level drop-down list, the message is displayed only at that severity level. Only strings and string variables are supported. Note: All strings have to be written between quotation marks."));
            // The Level text lists Trace, Info, Warn, Error and Fatal.
            builder.AddCustomAttributes(typeof(LogMessage), "Level", new DescriptionAttribute("The severity level of the message to be logged. The following options are available: Trace, Info, Warn, Error and Fatal."));

            // VB - Execute
            builder.AddCustomAttributes(typeof(InvokeComMethod), "MethodName", new DescriptionAttribute("The name of the method you want to invoke."));
            // ProgID names the COM object type.
            builder.AddCustomAttributes(typeof(InvokeComMethod), "ProgID", new DescriptionAttribute("The progId of the object type of the method you want to invoke."));
            // CLSID is the COM class ID, another way to identify the object.
            builder.AddCustomAttributes(typeof(InvokeComMethod), "CLSID", new DescriptionAttribute("Class ID of the COM object."));
            // BindingFlags controls how reflection searches for the member.
            builder.AddCustomAttributes(typeof(InvokeComMethod), "BindingFlags", new DescriptionAttribute("Specifies flags that control binding and the way in which the search for members and types is conducted by reflection."));
            // Arguments are passed to the invoked method.
            builder.AddCustomAttributes(typeof(InvokeComMethod), "Arguments", new DescriptionAttribute("A collection of arguments for the method to be invoked."));
            // InvokeComMethod's ContinueOnError sits before its Result entry.
            builder.AddCustomAttributes(typeof(InvokeComMethod), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // Result is the invoked method's return value.
            builder.AddCustomAttributes(typeof(InvokeComMethod), "Result", new DescriptionAttribute("Represents the result of the invoked method."));

            // VB - Flow Control

            builder.AddCustomAttributes(typeof(FormatValue), "Value", new DescriptionAttribute("The value to be formatted. This field supports only GenericValue variables."));
            // Format is the format applied to the value. The class text near the top lists Number,
            // DateTime, Currency and Percentage.
            builder.AddCustomAttributes(typeof(FormatValue), "Format", new DescriptionAttribute("Specifies the format to be applied to the value."));

            // NumberOfRetries is how many times the contained activities are retried.
            builder.AddCustomAttributes(typeof(RetryScope), "NumberOfRetries", new DescriptionAttribute("The number of times that the sequence is to be retried."));
            // RetryInterval is given in seconds, while most timings in this file are in
            // milliseconds.
            builder.AddCustomAttributes(typeof(RetryScope), "RetryInterval", new DescriptionAttribute("Specifies the amount of time (in seconds) between each retry."));
            // The ContinueOnError entry closes the RetryScope block.
            builder.AddCustomAttributes(typeof(RetryScope), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));

            // Validation
            builder.AddCustomAttributes(typeof(CheckFalse), "Expression", new DescriptionAttribute("The expression to be evaluated."));
            // This ErrorMessage is shown when the expression is not false.
            builder.AddCustomAttributes(typeof(CheckFalse), "ErrorMessage", new DescriptionAttribute("The error message to be shown if the expression is not false."));

            // CheckTrue's Expression text is the same as CheckFalse's.
            builder.AddCustomAttributes(typeof(CheckTrue), "Expression", new DescriptionAttribute("The expression to be evaluated."));
            // This ErrorMessage is shown when the expression is not true.
            builder.AddCustomAttributes(typeof(CheckTrue), "ErrorMessage", new DescriptionAttribute("The error message to be shown if the expression is not true."));


            //Worflow

            builder.AddCustomAttributes(typeof(InvokeWorkflowFile), "WorkflowFileName", new DescriptionAttribute("The filepath of the .xaml file to be invoked. This field accepts only string variables. The filepath is relative to the current project folder. Note: All string variables must be placed between quotes."));
            // InvokeWorkflowFile's ContinueOnError sits between WorkflowFileName and Arguments.
            builder.AddCustomAttributes(typeof(InvokeWorkflowFile), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // This Arguments text is the same literal wording as OpenApplication's.
            builder.AddCustomAttributes(typeof(InvokeWorkflowFile), "Arguments", new DescriptionAttribute("The parameters that can be passed to the application at startup."));
            // The UnSafe text says the invoked workflow runs in a separate Windows process. That
            // behaviour is outside this method.
            builder.AddCustomAttributes(typeof(InvokeWorkflowFile), "UnSafe", new DescriptionAttribute("If this check box is selected, the invoked workflow runs in a separate Windows process. This helps with isolating a faulty workflow from the main workflow."));

            // InvokeCode's block starts with ContinueOnError.
            builder.AddCustomAttributes(typeof(InvokeCode), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // Arguments are passed to the code.
            builder.AddCustomAttributes(typeof(InvokeCode), "Arguments", new DescriptionAttribute("The parameters passed to the VB.Net code."));
            // Code is the code to run.
            builder.AddCustomAttributes(typeof(InvokeCode), "Code", new DescriptionAttribute("The VB.Net code to execute."));

            // The KeepSessionConnected text names selected as the default.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "KeepSessionConnected", new DescriptionAttribute("If this check box is selected, in case the interactive session is disconnected, an automatic reconnection is attempted. By default, this check box is selected."));
            // The LoginToConsole text names cleared as the default.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "LoginToConsole", new DescriptionAttribute("If this check box is selected, the interactive session connects to the console. Otherwise, it uses remote desktop protocol to connect to the machine. By default, this check box is cleared."));
            // The Width text allows positive and negative integers. No range is checked here.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "Width", new DescriptionAttribute("The new screen width of the interactive session to be opened. Positive and negative integers are supported."));
            // The Height text has the same double space as MoveWindow's Height.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "Height", new DescriptionAttribute("The new screen height of the interactive session to be opened.  Positive and negative integers are supported."));
            // The Depth text gives sample colour depths of 16, 24, 32 and 48. This method checks
            // no value.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "Depth", new DescriptionAttribute("The color depth of the interactive session to be opened. Standard color depth values compatible with your machine's graphical capabilities are accepted. For example, 16, 24, 32, 48 etc."));
            // InvokeWorkflowInteractive's WorkflowFileName text is the same as
            // InvokeWorkflowFile's.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "WorkflowFileName", new DescriptionAttribute("The filepath of the .xaml file to be invoked. This field accepts only string variables. The filepath is relative to the current project folder. Note: All string variables must be placed between quotes."));
            // ContinueOnError for InvokeWorkflowInteractive.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // InvokeWorkflowInteractive's Arguments text is the same as InvokeWorkflowFile's.
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "Arguments", new DescriptionAttribute("The parameters that can be passed to the application at startup."));

            //ShouldStop
            builder.AddCustomAttributes(typeof(ShouldStop), "Result", new DescriptionAttribute("A boolean variable that is true if the regular expression finds a match, false otherwise."));

            //AddQueueItem
            builder.AddCustomAttributes(typeof(AddQueueItem), "QueueType", new DescriptionAttribute("The queue where the QueueItem object is to be added."));
            // ItemInformation is stored with the item, as the text says.
            builder.AddCustomAttributes(typeof(AddQueueItem), "ItemInformation", new DescriptionAttribute("A collection of additional information about the specific QueueItem that is to be added. The information is stored in the item and is used during a transaction processing."));
            // The Priority text links it with DueDate and DeferDate as prioritisation criteria.
            builder.AddCustomAttributes(typeof(AddQueueItem), "Priority", new DescriptionAttribute("The priority level of the queue item to be added.  This property is a criteria for the prioritization of queue items, alongside Due Date and Defer Date."));
            // AddQueueItem's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(AddQueueItem), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // DeferDate is the earliest date the item may be processed.
            builder.AddCustomAttributes(typeof(AddQueueItem), "DeferDate", new DescriptionAttribute("The date after which the queue item may be processed. This property is a criteria for the prioritization of queue items, alongside Priority and Due Date."));
            // DueDate is the date by which the item should be processed.
            builder.AddCustomAttributes(typeof(AddQueueItem), "DueDate", new DescriptionAttribute("The date before which the queue item should be processed. This property is a criteria for the prioritization of queue items, alongside Priority and Defer Date."));
            // AddQueueItem's ContinueOnError comes before its Reference entry.
            builder.AddCustomAttributes(typeof(AddQueueItem), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            builder.AddCustomAttributes(typeof(AddQueueItem), "Reference", new DescriptionAttribute("A reference for the new QueueItem. Not compatible with Orchestrator version 2016.2 or lower."));

            // TransactionInformation is stored with the item, like ItemInformation on
            // AddQueueItem.
            builder.AddCustomAttributes(typeof(AddTransactionItem), "TransactionInformation", new DescriptionAttribute("A collection of additional information about the specific TransactionItem that is to be added. The information is stored in the item and is used during a transaction processing."));
            // AddTransactionItem's QueueType is the target queue.
            builder.AddCustomAttributes(typeof(AddTransactionItem), "QueueType", new DescriptionAttribute("The queue where the TransactionItem object is to be added."));
            // TransactionItem is AddTransactionItem's output.
            builder.AddCustomAttributes(typeof(AddTransactionItem), "TransactionItem", new DescriptionAttribute("The added TransactionItem."));
            // AddTransactionItem's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(AddTransactionItem), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            builder.AddCustomAttributes(typeof(AddTransactionItem), "Reference", new DescriptionAttribute("A reference for the new QueueItem. Not compatible with Orchestrator version 2016.2 or lower."));

            // GetQueueItem's QueueType is the queue the item is read from.
            builder.AddCustomAttributes(typeof(GetQueueItem), "QueueType", new DescriptionAttribute("The queue from where the TransactionItem object is to be retrieved."));
            // TransactionItem is GetQueueItem's output.
            builder.AddCustomAttributes(typeof(GetQueueItem), "TransactionItem", new DescriptionAttribute("The retrieved TransactionItem."));
            // GetQueueItem's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(GetQueueItem), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));

            // TransactionItem is the item whose status is updated.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), "TransactionItem", new DescriptionAttribute("The TransactionItem whose status is to be updated."));
            // Status is the new status.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), "Status", new DescriptionAttribute("The status that is to be set to the TransactionItem."));
            // Output is extra information sent with the status update.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), "Output", new DescriptionAttribute("A collection of additional information about the specific TransactionItem whose status is to be updated."));
            // Reason is described as the failure reason.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), "Reason", new DescriptionAttribute("The reason for which the Transaction failed."));
            // Details gives more detail about the failure.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), "Details", new DescriptionAttribute("Details regarding the failed Transaction."));
            // The ErrorType text gives two cases: Application errors retry according to server
            // settings, and Business errors do not mention a retry. That split is described here,
            // not applied.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), "ErrorType", new DescriptionAttribute("The error type that the failed Transaction has thrown. Application - a technical issue (e.g. a file that cannot be found), this type of error will retry the transaction according to the settings in Orchestrator, Business - an error regarding an external factor (e.g. an invoice that could not be paid)."));
            // AssociatedFilePath is a file path attached to the failed item.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), "AssociatedFilePath", new DescriptionAttribute("The full path of a file that is associated with the failed TransactionItem."));
            // SetTransactionStatus's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(SetTransactionStatus), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));

            // SetTransactionProgress gets only property entries here; no class-level description
            // for it appears in this method.
            builder.AddCustomAttributes(typeof(SetTransactionProgress), "TransactionItem", new DescriptionAttribute("The TransactionItem whose progress is to be updated."));
            // Progress is described as a string.
            builder.AddCustomAttributes(typeof(SetTransactionProgress), "Progress", new DescriptionAttribute("The progress string that is to be set to the TransactionItem."));
            // SetTransactionProgress's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(SetTransactionProgress), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));

            // Value is GetRobotAsset's output.
            builder.AddCustomAttributes(typeof(GetRobotAsset), "Value", new DescriptionAttribute("The retrieved asset."));
            // AssetName names the asset to get.
            builder.AddCustomAttributes(typeof(GetRobotAsset), "AssetName", new DescriptionAttribute("The name of the asset to be retrieved."));
            // GetRobotAsset's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(GetRobotAsset), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));

            // The text says the new value must have a type compatible with the existing asset.
            // That check is made elsewhere.
            builder.AddCustomAttributes(typeof(SetAsset), "Value", new DescriptionAttribute("The new value of the asset. Must be of a compatible type with the existing one."));
            // SetAsset's AssetName names the asset to set.
            builder.AddCustomAttributes(typeof(SetAsset), "AssetName", new DescriptionAttribute("The name of the asset to be set."));

            // SetCredential gets only property entries here. Its three texts end without a full
            // stop.
            builder.AddCustomAttributes(typeof(SetCredential), "CredentialName", new DescriptionAttribute("The name of the credential to be set"));
            // UserName is spelled with a capital N here and with a lowercase n on
            // GetRobotCredential; each string follows its own class.
            builder.AddCustomAttributes(typeof(SetCredential), "UserName", new DescriptionAttribute("The user name of the credential to be set"));
            // SetCredential's Password is entered as a property value. This method holds none.
            builder.AddCustomAttributes(typeof(SetCredential), "Password", new DescriptionAttribute("The password of the credential to be set"));

            // Username is GetRobotCredential's output user name.
            builder.AddCustomAttributes(typeof(GetRobotCredential), "Username", new DescriptionAttribute("The username of the retrieved credential."));
            // Password is described as a secure password output.
            builder.AddCustomAttributes(typeof(GetRobotCredential), "Password", new DescriptionAttribute("The secure password of the retrieved credential."));
            // GetRobotCredential names its lookup key AssetName, like GetRobotAsset.
            builder.AddCustomAttributes(typeof(GetRobotCredential), "AssetName", new DescriptionAttribute("The name of the credential to be retrieved."));
            // GetRobotCredential's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(GetRobotCredential), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));

            // PostponeTransactionItem's DeferDate text is a shorter form of AddQueueItem's.
            builder.AddCustomAttributes(typeof(PostponeTransactionItem), "DeferDate", new DescriptionAttribute("The date after which the queue item may be processed."));
            // DueDate for PostponeTransactionItem is likewise the shorter form.
            builder.AddCustomAttributes(typeof(PostponeTransactionItem), "DueDate", new DescriptionAttribute("The date before which the queue item should be processed."));
            // TransactionItem is the item to postpone.
            builder.AddCustomAttributes(typeof(PostponeTransactionItem), "TransactionItem", new DescriptionAttribute("The TransactionItem to be postponed."));
            // PostponeTransactionItem's TimeoutMS uses the shared sentence.
            builder.AddCustomAttributes(typeof(PostponeTransactionItem), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));


            // GetQueueItems gets only property entries here, starting with TimeoutMS.
            builder.AddCustomAttributes(typeof(GetQueueItems), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // QueueName names the queue; other queue activities use QueueType instead.
            builder.AddCustomAttributes(typeof(GetQueueItems), "QueueName", new DescriptionAttribute("The name of the queue to get items from."));
            // Reference filters items, with the matching mode given by FilterStrategy on the next
            // line.
            builder.AddCustomAttributes(typeof(GetQueueItems), "Reference", new DescriptionAttribute("Filter items by reference."));
            // FilterStrategy sets how the Reference filter is matched.
            builder.AddCustomAttributes(typeof(GetQueueItems), "FilterStrategy", new DescriptionAttribute("The strategy to employ when filtering items by reference."));
            // QueueItemStates filters items by state.
            builder.AddCustomAttributes(typeof(GetQueueItems), "QueueItemStates", new DescriptionAttribute("Filter items by state."));
            // From is the lower creation-date bound.
            builder.AddCustomAttributes(typeof(GetQueueItems), "From", new DescriptionAttribute("Filter items by minimum creation date."));
            // To is the upper creation-date bound.
            builder.AddCustomAttributes(typeof(GetQueueItems), "To", new DescriptionAttribute("Filter items by maximum creation date."));
            // Priority filters items by priority.
            builder.AddCustomAttributes(typeof(GetQueueItems), "Priority", new DescriptionAttribute("Filter items by priority."));
            // Duration filters by the minimum time spent in the previous attempt.
            builder.AddCustomAttributes(typeof(GetQueueItems), "Duration", new DescriptionAttribute("Filter items by minimum time spent in the previous attempt."));
            // The Top text gives a maximum of 100, so asking for 150 goes beyond the stated limit.
            // Nothing here clamps the value.
            builder.AddCustomAttributes(typeof(GetQueueItems), "Top", new DescriptionAttribute("Number of items to retrieve (maximum is 100)."));
            // Skip works with Top for paging: Top 100 with Skip 100 would describe the second page
            // of 100.
            builder.AddCustomAttributes(typeof(GetQueueItems), "Skip", new DescriptionAttribute("Number of items to skip."));
            // Result is the list of matching queue items.
            builder.AddCustomAttributes(typeof(GetQueueItems), "Result", new DescriptionAttribute("The corresponding QueueItems"));

            // The text says items must be in the New state to be deleted. This method records the
            // rule and does not check it.
            builder.AddCustomAttributes(typeof(DeleteQueueItems), "QueueItems", new DescriptionAttribute("Specifies the items to delete. They must be in the 'New' state."));

            // RaiseAlert's Notification is the alert message.
            builder.AddCustomAttributes(typeof(RaiseAlert), "Notification", new DescriptionAttribute("The alert message."));
            // Severity is the alert's severity.
            builder.AddCustomAttributes(typeof(RaiseAlert), "Severity", new DescriptionAttribute("The severity of the alert."));

            // Method is the HTTP method for the request.
            builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), "Method", new DescriptionAttribute("The HTTP method to use for this request."));
            // JSONPayload is the request body.
            builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), "JSONPayload", new DescriptionAttribute("The JSON payload to send with this request."));
            // RelativeEndpoint is joined to the base URI, as the text says.
            builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), "RelativeEndpoint", new DescriptionAttribute("The endpoint to use, relative to the base URI."));
            // StatusCode is the returned HTTP status.
            builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), "StatusCode", new DescriptionAttribute("The status code returned by the request."));
            // Result is the returned JSON. The next line gives the same member a display name.
            builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), "Result", new DescriptionAttribute("The JSON returned by the request."));
            // A DisplayNameAttribute is added to the same Result member as the
            // DescriptionAttribute on the line above. These are different attribute types, so the
            // member ends up with both: the description as help text and JSONResponse as the shown
            // name.
            builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), "Result", new DisplayNameAttribute("JSONResponse"));

            // The open generic BaseOrchestratorClientActivity<> and the non-generic
            // BaseOrchestratorClientActivity are different types, so each gets its own
            // ContinueOnError entry.
            builder.AddCustomAttributes(typeof(BaseOrchestratorClientActivity<>), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // The non-generic base gets the same ContinueOnError text as the generic one.
            builder.AddCustomAttributes(typeof(BaseOrchestratorClientActivity), "ContinueOnError", new DescriptionAttribute("Specifies to continue executing the remaining activities even if the current activity failed. Only boolean values (True, False) are supported."));
            // TimeoutMS on the open generic base uses the shared 30000 ms sentence.
            builder.AddCustomAttributes(typeof(BaseOrchestratorClientActivity<>), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // TimeoutMS on the non-generic base repeats that sentence as a separate literal.
            builder.AddCustomAttributes(typeof(BaseOrchestratorClientActivity), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));

            // The ProcessName text gives its expected form as the package name and environment
            // joined by an underscore.
            builder.AddCustomAttributes(typeof(StartJob), "ProcessName", new DescriptionAttribute("Specifies the name of the process (packageName_environment)."));
            // NumberOfRobots is how many robots the job runs on.
            builder.AddCustomAttributes(typeof(StartJob), "NumberOfRobots", new DescriptionAttribute("Specifies the number of robots the job will be executed."));
            // GetJobs' Filter takes an OData filter expression, shown in the text with a sample.
            builder.AddCustomAttributes(typeof(GetJobs), "Filter", new DescriptionAttribute("Specifies the OData filter to get the jobs. I.e. CreationTime gt 2017-01-01T00:03:08.93Z and State eq 'Running'. For more references please check http://www.odata.org/documentation/odata-version-2-0/uri-conventions/."));
            // The Top text gives a maximum of 100, like GetQueueItems'. Nothing here enforces it.
            builder.AddCustomAttributes(typeof(GetJobs), "Top", new DescriptionAttribute("Number of jobs to retrieve (maximum is 100)."));
            // Skip works with Top for paging, as with GetQueueItems.
            builder.AddCustomAttributes(typeof(GetJobs), "Skip", new DescriptionAttribute("Number of jobs to skip."));
            // StopJob's Job is the job to stop.
            builder.AddCustomAttributes(typeof(StopJob), "Job", new DescriptionAttribute("Specifies the job that will be stopped"));
            // Strategy's text names kill and stop as the two choices.
            builder.AddCustomAttributes(typeof(StopJob), "Strategy", new DescriptionAttribute("Specifies the job stopping strategy kill/stop"));

            // Base classes

            builder.AddCustomAttributes(typeof(Target), "WaitForReady", new DescriptionAttribute("Before performing the actions, wait for the target to become ready. The following options are available: None - does not wait for the target to be ready; Interactive - waits until only a part of the app is loaded; Complete - waits for the entire app to be loaded."));
            // The Selector text on Target is the same wording used for BrowserScope, WindowScope,
            // CloseWindow, the triggers and OpenApplication.
            builder.AddCustomAttributes(typeof(Target), "Selector", new DescriptionAttribute("Text property used to find a particular UI element when the activity is executed. It is actually a XML fragment specifying attributes of the GUI element you are looking for and of some of its parents."));
            // TimeoutMS on Target uses the shared 30000 ms sentence.
            builder.AddCustomAttributes(typeof(Target), "TimeoutMS", new DescriptionAttribute("Specifies the amount of time (in milliseconds) to wait for the activity to run before an error is thrown. The default value is 30000 milliseconds (30 seconds)."));
            // The text says Element and Selector cannot be used together. This line states the
            // rule but does not enforce it.
            builder.AddCustomAttributes(typeof(Target), "Element", new DescriptionAttribute("Use the UiElement variable returned by another activity. This property cannot be used alongside the Selector property. This field supports only UiElement variables."));
            // Target's ClippingRegion text is nearly the same as the triggers', with single
            // spacing after "pixels,".
            builder.AddCustomAttributes(typeof(Target), "ClippingRegion", new DescriptionAttribute("Defines the clipping rectangle, in pixels, relative to the UiElement, in the following directions: left, top, right, bottom. It supports both positive and negative numbers, and only Region variables."));

            // The Accuracy text gives a range of 0 to 1 with a default of 0.8; for example, 0.9
            // asks for a closer match than the default. Nothing here checks the range.
            builder.AddCustomAttributes(typeof(ImageTarget), "Accuracy", new DescriptionAttribute("A unit of measurement from 0 to 1 which expresses the minimum similarity between the image you are searching for and the one to be found. Useful in situations when the image to be found is slightly different than the one you are searching for. The default value is 0.8."));
            // ImageTarget's Image accepts only Image variables, stated in text only.
            builder.AddCustomAttributes(typeof(ImageTarget), "Image", new DescriptionAttribute("An existing image to be searched for. This field supports only Image variables."));

            // OffsetX is added horizontally to the point chosen by Position.
            builder.AddCustomAttributes(typeof(CursorPosition), "OffsetX", new DescriptionAttribute("Horizontal displacement of the cursor position according to the option selected in the Position field."));
            // OffsetY is added vertically to the point chosen by Position.
            builder.AddCustomAttributes(typeof(CursorPosition), "OffsetY", new DescriptionAttribute("Vertical displacement of the cursor position according to the option selected in the Position field."));
            // Position lists TopLeft, TopRight, BottomLeft, BottomRight and Center, and names
            // Center as the default. With Center and offsets of 10 and 0, the point described is
            // ten pixels right of centre. This entry ends the method.
            builder.AddCustomAttributes(typeof(CursorPosition), "Position", new DescriptionAttribute("Describes the starting point of the cursor to which offsets from OffsetX and OffsetY properties are added. The following options are available: TopLeft, TopRight, BottomLeft, BottomRight and Center. The default option is Center. "));
        }

    }
}
