/*
 * Declares the fixed numeric vocabulary the core shares with its callers: result codes,
 * notification event ids, user-message button and icon flags, response values, watch-screen range
 * modes and watch outcomes. All of it is enums and constants with no behaviour, so a value passed
 * around as a plain integer keeps its meaning only while these numbers stay unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Dynamic;

namespace Ralmera.TTermCore
{
	// HLLAPI Return Codes.
	public enum TTResult
	{
		/// <summary>
		/// Values are explicit and sparse, mostly multiples of ten with related cases on the
		/// following units (TE_COMMS_NOTCONNECTED 100, TE_COMMS_BUSY 101). Casting an arbitrary int
		/// can therefore give a TTResult with no named member, which Enum.IsDefined detects.
		/// </summary>
		TT_OK = 0,
		/// <summary>
		/// TE_CANCEL (1) and TE_CANCELLED (200) are distinct values, so a comparison against one
		/// does not match the other.
		/// </summary>
		TE_CANCEL = 1,
		TE_FALSE = 2,
		TE_NOTINITIALISED = 5,
		TE_ALREADYINITIALISED = 6,
		TE_FAIL = 10,
		TE_CORE_NOT_LOADED = 12,
		TE_INVALID_PARAM = 20,
		TE_MEMORY_ALLOC_FAIL = 30,
		TE_INVALID_HANDLE = 40,
		TE_LABEL_NOT_FOUND = 50,
		TE_PROFILE_ERROR = 60,
		TE_CONFIG_FILE_ERROR = 70,
		TE_CONFIGDESC_FILE_ERROR = 71,
		TE_DIR_CREATE_FAILED = 80,
		TE_COMMS_CONNECTED = 90,
		TE_COMMS_NOTCONNECTED = 100,
		TE_COMMS_BUSY = 101,
		TE_MODULE_LOAD_FAIL = 110,
		TE_MODULE_INVALID = 130,
		TE_MODULE_VALIDATION = 131,
		TE_MODULE_LICENSE = 132,
		TE_READ_ONLY = 140,
		TE_NODATA = 150,
		TE_BUFFTOOSMALL = 160,
		TE_TOOLARGE = 161,
		TE_CFGPARAMNOTFOUND = 170,
		TE_CFGPARAMNOVALUE = 180,
		TE_NULLPOINTERACCESS = 190,
		TE_CANCELLED = 200,
		TE_HIST_OPENFAIL = 210,
		TE_HIST_WRITEFAIL = 220,
		TE_HIST_INVALID = 230,
		TE_HIST_WRONGVER = 240,
		TE_EMREFUSECONNECT = 250,
		TE_WRONGVER = 270,
		TE_EXPIRED = 280,
		TE_USERCOUNT = 290,
		TE_INDEX_OUT_OF_RANGE = 300,
		TE_COORD_OUT_OF_RANGE = 310,
		TE_QUEUED = 320,
		TE_BUFFERFULL = 321,
		TE_UNKNOWN_DATA_STREAM = 330,
		TE_UNKNOWN_KEY_NAME = 340,
		TE_FORMAT_ERROR = 350,
		TE_UNKNOWN_EVENT = 360,
		TE_SESSION_NOT_STARTED = 370,
		TE_SESSION_RUNNING = 371,
		TE_NO_PERMISSION = 380,
		TE_FILE_NOT_FOUND = 390,
		TE_INVALID_PATH = 400,
		TE_FILE_OPEN_FAILED = 401,
		TE_FILE_CREATE_FAILED = 402,
		TE_WRONGSIZE = 410,
		TE_VAREXISTS = 420,
		TE_INVALIDTYPE = 430,
		TE_VARNOTFOUND = 440,
		TE_VARWRONGTYPE = 450,
		TE_EM_DISALLOW = 460,
		TE_PARAM_SIZE_ERROR = 470,
		TE_NO_FIELD = 480,
		TE_NOT_SUPPORTED = 490,
		TE_UNKNOWN_MSG = 500,
		TE_NOMODULE = 510,
		TE_INVALIDMODULE = 520,
		TE_PROP_WRONG_TYPE = 530,
		TE_UNKNOWN_PROPERTY = 540,
		TE_NOSELECTION = 550,
		TE_VRNTWRONGTYPE = 560,
		TE_VRNTNOTARRAY = 570,
		TE_VRNTARRAYTOOSMALL = 580,
		TE_LICENSE_NOT_YET_VALID = 590,
		TE_LICENSE_INVALID_1Y_KEY = 591,
		TE_LICENSE_INVALID_2Y_KEY = 592,
		TE_LICENSE_FOUND_INVALID = 593,
		TE_LICENSE_INI_INVALID = 594,
		TE_LICENSE_UNREADABLE = 595,
		TE_LICENSE_INCOMPLETE = 596,
		TE_LICENSE_EXPIRED = 600,
		TE_LICENSE_NOTPC = 610,
		TE_LICENSE_NOT_ACTIVATED = 611,
		TE_LICENSE_SERVER = 612,
		TE_LICENSE_WAIT = 613,
		TE_LICENSE_SLIMIT = 614,
		TE_LICENSE_PRODUCT = 615,
		TE_LICENSE_USERDATA_NOCHG = 616,
		TE_NOFILENAME = 620,
		TE_XMLERROR = 630,
		TE_JSONSYNTAX = 631,
		TE_KEYNOTUSED = 640,
		TE_EVALLIMIT = 650,
		TE_EVALPERIOD = 651,
		TE_COULD_NOT_OPEN_PRINTER = 660,
		TE_PRINTER_NOT_READY = 670,
		TE_PRINTER_ABORT = 680,
		TE_PRINTING_START_FAILED = 690,
		TE_CLIPBOARD_OPEN_FAILED = 700,
		TE_CONVERSION_FAILED = 710,
		TE_LICENSE_CERTIFICATE_INVALID = 720,
		TE_NOCERTIFICATE = 721,
		TE_MACRO_SYNTAX = 730,
		TE_MACRO_NOFUNC = 740,
		TE_MACRO_FUNC_PARAM = 750,
		TE_MACRO_NOSTMNT = 760,
		TE_MACRO_NOVAR = 770,
		TE_MACRO_TYPE = 780,
		TE_MACRO_RUNNING = 781,
		TE_AUXPORT = 790,
		TE_TIMEOUT = 800,
		TE_ALREADY_CAPTURING = 810,
		TE_NOT_CAPTURING = 811,
		TE_CAPTURE_CLIP_FAIL = 820,
		TE_CAPTURE_FILE_FAIL = 830,
		TE_APPCLOSING = 840,
		TE_ALREADYWAITING = 850,
		TE_NOTIMPLEMENTED = 860,
		TE_OBSOLETE = 870,
		TE_CONFIG_CREATE = 890,
		TE_FTBUSY = 900,
		TE_BUSY = 910,
		TE_HLLAPI_REFUSE = 920,
		TE_DISCONNECT_REFUSED = 930,
		TE_DISCARD_EVENT = 940,
		TE_HOST_NOT_READY = 950,
		TE_INVALID_HOST_FILENAME = 951,
		TE_NO_CONFIG_PROFILE = 952,
		TE_UNKNOWN_FORMAT = 960,
	};

	/// <summary>
	/// Holds plain int constants rather than an enum, so event ids compare with int values without
	/// casts; being const, they are copied into calling assemblies at compile time, and changing
	/// one requires rebuilding those callers.
	/// </summary>
	public static class ttdefs
	{

		// Notification Event Constants
		public const int NEV_COMMSINPUTREADY = 0;
		public const int NEV_COMMSOUTPUTREADY = 1;
		public const int NEV_KEYMACROREADY = 2;
		public const int NEV_CONNECT = 4;
		public const int NEV_FIELDENTER = 6;
		public const int NEV_FIELDEXIT = 7;
		public const int NEV_FIELDMODIFY = 8;
		public const int NEV_KBDSTATECHANGE = 11;
		public const int NEV_PRINTING = 12;
		public const int NEV_PAUSE = 14;
		public const int NEV_CAPTURE = 15;
		public const int NEV_EMCHANGED = 16;
		public const int NEV_COMMCHANGED = 17;
		public const int NEV_FTCHANGED = 18;
		public const int NEV_IMAGECHANGED = 19;
		public const int NEV_IMAGESIZECHANGED = 20;
		public const int NEV_SCREEN_UPDATE2 = 21;
		public const int NEV_COMMSINPUT = 23;
		public const int NEV_COMMSOUTPUT = 24;
		public const int NEV_KEYMACRO = 25;
		public const int NEV_KEYSTRING = 26;
		public const int NEV_HOTSPOT_UPDATE = 27;
		public const int NEV_SCROLL_ACTION = 28;
		public const int NEV_VIEWINGHISTORY = 33;
		public const int NEV_PASTE = 34;
		public const int NEV_HOSTQUIET = 35;
		public const int NEV_WATCHSTRING = 36;
		public const int NEV_LICENSE = 37;
		public const int NEV_BEFORE_CONNECT = 38;
		public const int NEV_WATCHSCREENSTRING = 39;
		public const int NEV_HOSTSCREENUPDATE = 40;
		public const int NEV_PROMPT_CONNECT_PARAMS = 42;
		public const int NEV_TITLESTATUS = 43;
		public const int NEV_MACRO = 44;
		public const int NEV_FILEXFER = 45;
		public const int NEV_APPMSG = 46;
		public const int NEV_QUERYUSER = 47;
		public const int NEV_SCRIPT = 48;
		public const int NEV_FTSTATUS = 49;
		public const int NEV_SCRIPTRUN = 50;
		public const int NEV_USERMESSAGE = 51;
		public const int NEV_SCREEN_UPDATE = 52;
		public const int NEV_SESSION_STATE = 53;
		public const int NEV_PROMPT_LOGIN = 54;
		public const int NEV_PROMPT_LOGIN_PARAM = 55;
		public const int NEV_PRINT_OPEN = 56;
		public const int NEV_PRINT_CLOSE = 57;
		public const int NEV_PRINT_DATA  = 58;
		public const int NEV_FILE_AVAILABLE = 59;
		public const int NEV_PROFILE_LOADED = 60;
		public const int NEV_ATTRMAP_LOADED = 61;
		public const int NEV_SELECTION_CHANGED = 62;
		public const int NEV_SCROLL_INTO_VIEW = 63;
		public const int NEV_CURSOR_ATTRIBUTES = 64;
		public const int NEV_AUXPORT_OPEN = 65;
		public const int NEV_AUXPORT_CLOSE = 66;
		public const int NEV_AUXPORT_DATA = 67;
		public const int NEV_ERROR = 68;
		/// <summary>
		/// Equals NEV_ERROR + 1, one past the last NEV value.
		/// </summary>
		public const int NEV_MAX = 69;
		/// <summary>
		/// The extended ids are offsets from NEV_MAX, giving 69, 70 and 71, so they never collide
		/// with NEV values as long as NEV_MAX stays above the last one.
		/// </summary>
		public const int NEVX_IMAGE_CHANGED = (NEV_MAX + 0);
		public const int NEVX_ON_CURSOR_MOVED = (NEV_MAX + 1);
		public const int NEVX_ON_HISTORY_CHANGED = (NEV_MAX + 2);
	}

	/// <summary>
	/// udtInt is 0 and udtString is 1, so a default-initialised field reads as udtInt.
	/// </summary>
	public enum UserDataType { udtInt, udtString };

	/// <summary>
	/// Has no [Flags] attribute, yet buttons are single bits meant to be OR'd: QB_OK | QB_CANCEL
	/// gives 0x3.
	/// </summary>
	public enum UserMessageFlagValues : int
	{
		QB_OK = 0x00000001,
		QB_CANCEL = 0x00000002,
		QB_YES = 0x00000004,
		QB_NO = 0x00000008,
		QI_EXCLAMATION = 0x00000100,
		QI_ERROR = 0x00000200,
		/// <summary>
		/// QI_QUESTION (0x300) sets both the QI_EXCLAMATION and QI_ERROR bits, so HasFlag(QI_ERROR)
		/// is true for it. An icon must be read as (value &amp; QI_MASK) compared for equality, not
		/// bit-tested.
		/// </summary>
		QI_QUESTION = 0x00000300,
		QI_INFORMATION = 0x00000400,
		QI_MASK = 0x00000F00
	};

	/// <summary>
	/// These numbers do not match the QB_ bits (QB_YES is 4, QR_YES is 3), so converting a button
	/// to a response needs an explicit mapping rather than a cast.
	/// </summary>
	public enum UserMessageResponseValues : int
	{
		/// <summary>
		/// Being 0, this is the default value, so an unset response reads as unhandled.
		/// </summary>
		QR_UNHANDLED = 0,
		QR_OK,
		QR_CANCEL,
		QR_YES,
		QR_NO
	};

	/// <summary>
	/// Range modes occupy 0 to 4 in the low nibble and are read with value &amp; WSF_RANGE_MASK;
	/// WSF_CASE sits above the mask, so WSF_TO_EOS | WSF_CASE is 0x12, which still masks to 2
	/// (WSF_TO_EOS).
	/// </summary>
	public enum WatchScreenFlags : uint {WSF_ATLOCATION = 0, WSF_TO_EOL, WSF_TO_EOS, WSF_INRECT, WSF_INSCREEN, WSF_RANGE_MASK=0xf, WSF_CASE=0x10}

	/// <summary>
	/// wsTimedOut is 0 and wsFound is 1, so the default value means timed out.
	/// </summary>
	public enum WatchStringNotify { wsTimedOut,	wsFound	}
}
