/*
 * Background job run for each start intent. It refreshes the passport at most once a calendar day,
 * downloads the quarters and the last quarter's lessons when downloading is enabled, and raises
 * the daily notification while the lesson is unstudied. It then reports completion by local
 * broadcast.
 */
using System;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Android.Util;

namespace EscolaSabatina.Android
{
    [Service]
    public class UpdaterServiceManager : IntentService
    {
        public const string ACTION = "com.velnedex.escolasabatina_adole.UPDATER";

        public UpdaterServiceManager() : base("UpdaterServiceManager")
        {
        }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                var rest = new RestService(this);
                if (Parametro.DataAtualizacaoPassport(this) != DateTime.Today)
                {
                    rest.PassportAsync();
                    // The date is saved right after the call, so later runs on the same day skip
                    // it.
                    Parametro.DataAtualizacaoPassport(this, DateTime.Today);
                }
                if (Parametro.IsDownload(this))
                {
                    rest.TrimestreAsync();
                    rest.GetLastAsync();
                    var trimestre = new TrimestreDatabase(this).GetLast();
                    if (trimestre != null)
                        rest.LicaoAsync(trimestre.Guid);
                    Parametro.DownloadDate(this, DateTime.Today);
                }
                if (Parametro.AlertaDiario(this) && !Parametro.EstudouLicao(this))
                {
                    BaseActivity.NotificationMessage(this, Resources.GetString(Resource.String.notificacao_titulo), Resources.GetString(Resource.String.notificacao_texto));
                }
            }
            catch (Exception e) { Log.Error("ESCOLASABATINA", e.Message); }

            // Sent after the try, so the Ok code goes out even when a step threw and was only
            // logged.
            var result = new Intent(ACTION);
            result.PutExtra("resultCode", (int)Result.Ok);
            LocalBroadcastManager.GetInstance(this).SendBroadcast(result);
        }
    }
}
