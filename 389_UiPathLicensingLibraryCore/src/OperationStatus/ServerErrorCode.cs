/*
 * Server error codes as names. Their numeric values run 0 to 13 by position, unlike
 * OperationStatus values.
 */
namespace UiPath.Licensing.Library.Core.OperationStatus
{
	public enum ServerErrorCode
	{
	  ERR100, 
	  ERR101, 
	  ERR102, 
	  ERR103, 
	  ERR104, 
	  ERR106, 
	  ERR110, 
	  ERR200, 
	  ERR300, 
	  ERR500, 
	  ERR501, 
	  ERR502, 
	  ERR503, 
	  ERR504
	}
}
