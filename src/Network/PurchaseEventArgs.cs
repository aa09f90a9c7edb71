/*
 * Payload naming a purchased product id, set only at construction.
 */
namespace Network
{

	public class PurchaseEventArgs : EventArgs
	{
		public PurchaseEventArgs(string _ProductID)
		{
			ProductID = _ProductID;
		}
		public string ProductID { get; private set; }
	}
}
