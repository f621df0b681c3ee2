// Stand-in for the Adjust attribution SDK (com.adjust.sdk): events log a line.
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public string eventToken;
		public double? revenue;
		public string currency;
		public string transactionId;
		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
		public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
	}

	public static class Adjust
	{
		/// <summary>
		/// Only prints the event to the console, where the real SDK sends it to Adjust.
		/// </summary>
		public static void trackEvent(AdjustEvent e)
		{
			System.Console.WriteLine("[Adjust] event " + e.eventToken + (e.revenue.HasValue ? " revenue " + e.revenue + " " + e.currency : "") + (e.transactionId != null ? " tx " + e.transactionId : ""));
		}
	}
}
