// Stands in for the Google Play services class Com.Google.Android.Gms.Common.Api.Status (the result status of an API call).
namespace Com.Google.Android.Gms.Common.Api {
	public class Status {
	}
}
