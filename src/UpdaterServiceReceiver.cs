/*
 * Starts the updater service whenever any broadcast reaches it, whatever the intent's action or
 * extras.
 */
using Android.Content;

namespace EscolaSabatina.Android
{
    [BroadcastReceiver]
    public class UpdaterServiceReceiver : BroadcastReceiver
    {
        public const int REQUEST_CODE = 12345;

        public override void OnReceive(Context context, Intent intent)
        {
            context.StartService(new Intent(context, typeof(UpdaterServiceManager)));
        }
    }
}
