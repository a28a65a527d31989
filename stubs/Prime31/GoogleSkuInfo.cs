// Stand-in for Prime31's GoogleSkuInfo (Google In-App Billing plug-in): what billing knows of one
// product id. This stand-in knows no store listing, so title is the id and price is empty.
namespace Prime31
{
	public class GoogleSkuInfo {
		public string productId;
		public string title;
		public string price;
		public string type;

		public override string ToString() {
			return "<GoogleSkuInfo> productId: " + productId + ", title: " + title + ", price: " + price + ", type: " + type;
		}
	}
}
