using System.Linq;
using Android.Accounts;

namespace EscolaSabatina.Android
{
    public static class EsAuth
    {
        /// <summary>
        /// The email of the device's Google account, empty when there is none.
        /// </summary>
        public static string GetEmail()
        {
            try
            {
                // Only the first account of type com.google is read; with none, the method returns
                // an empty string rather than null.
                var account = AccountManager.Get(global::Android.App.Application.Context).GetAccountsByType("com.google").FirstOrDefault();
                return account != null ? account.Name : string.Empty;
            }
            catch (System.Exception ex)
            {
                return string.Empty;
            }
        }
    }
}
