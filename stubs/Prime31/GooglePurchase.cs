// Stand-in for Prime31's GooglePurchase (Google In-App Billing plug-in): one purchase held by
// billing.
namespace Prime31
{
	public class GooglePurchase {
		public string productId;
		public string orderId;
		// Unix time of the purchase, in milliseconds.
		public long purchaseTime;

		public override string ToString() {
			return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId + ", purchaseTime: " + purchaseTime;
		}
	}
}
