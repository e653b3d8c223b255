/*
 * Parametro is a name/value SQLite row and also a static settings store. Each named accessor reads
 * its key when the value argument is null and writes it otherwise, opening a new ParametroDatabase
 * for each call. Typed helpers parse the stored string into an int, bool or DateTime and fall back
 * to defaults when the row is missing, the text does not parse or an exception is swallowed.
 * Pergunta is a separate SQLite row for a question.
 */
using System;
using Android.Content;
using Android.Graphics;
using System.Linq;
using SQLite;

namespace EscolaSabatina.Android
{
    public class Parametro
    {
        public Parametro() { }
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Name { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Reads give 16 when unset; a write returns 1, not the stored size.
        /// </summary>
        public static int FontSize(Context context, string value = null)
        {
            return IntParametro("FontSize", value, 16, context);
        }


        public static string DeviceId(Context context, string value = null)
        {
            return StringParametro("DeviceId", value, context);
        }

        public static string Sobre(Context context, string value = null)
        {
            return StringParametro("Sobre", value, context);
        }

        /// <summary>
        /// Defaults to true until something else is stored.
        /// </summary>
        public static bool AlertaDiario(Context context, bool? value = null)
        {
            return BoolParametro("AlertaDiario", value, true, context);
        }

        public static bool Download(Context context, bool? value = null)
        {
            return BoolParametro("Download", value, true, context);
        }

        /// <summary>
        /// Read-only; the banner and interstitial classes skip ads when this returns empty.
        /// </summary>
        public static string AdsIntersticial(Context context)
        {
            return StringParametro("ads_intersticial", null, context);
        }

        public static string AdsBanner(Context context)
        {
            return StringParametro("ads_banner", null, context);
        }

        public static DateTime? DownloadDate(Context context, DateTime? value = null)
        {
            return DateParametro("DownloadDate", value, context);
        }

        public static DateTime? DataAtualizacaoPassport(Context context, DateTime? value = null)
        {
            return DateParametro("DataAtualizacaoPassport", value, context);
        }

        /// <summary>
        /// A call with only a context binds to the bool overload below, because C# prefers a
        /// candidate that needs no default arguments; pass a date to record it.
        /// </summary>
        public static DateTime? EstudouLicao(Context context, DateTime? value = null)
        {
            return DateParametro("EstudouLicao", value, context);
        }

        public static bool EstudouLicao(Context context)
        {
            var estudou = DateParametro("EstudouLicao", null, context);
            // True only when the stored value equals DateTime.Today, which is midnight: storing
            // DateTime.Today today gives true, while storing DateTime.Now or yesterday's date
            // gives false.
            return estudou != null
                ? estudou == DateTime.Today ? true : false
                : false;
        }

        /// <summary>
        /// With downloads enabled (the default), this is true unless DownloadDate is today, so a
        /// date never stored or yesterday's date gives true; with downloads disabled it is always
        /// false.
        /// </summary>
        public static bool IsDownload(Context context)
        {
            var data =DateParametro("DownloadDate", null, context);

            if (Download(context))
            {
                return data == DateTime.Today ? false : true;
            }

            return false;
        }

        /// <summary>
        /// Reads a JSON string list and, when parametro is given, appends it and writes the list
        /// back; nothing checks for duplicates, so adding an entry twice stores it twice.
        /// </summary>
        public static System.Collections.Generic.List<string> PodCast(Context context, string parametro = null)
        {
            var lst = new System.Collections.Generic.List<string>();
            var value = StringParametro("podcast", null, context);
            if (!String.IsNullOrEmpty(value))
            {
                lst = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<string>>(value);
            }
               
            if (!String.IsNullOrEmpty(parametro))
            {
                lst.Add(parametro);

                var v = Newtonsoft.Json.JsonConvert.SerializeObject(lst);
                StringParametro("podcast", v, context);
            }

            return lst;
        }

        /// <summary>
        /// A read decodes the stored base64; a write scales the image to 50x50 PNG and stores it as
        /// base64, returning null. Any failure, including a missing key or bad base64, lands in the
        /// catch and yields null.
        /// </summary>
        public static byte[] ImageParametro(string key, byte[] value = null)
        {
            try
            {
                if (value == null)
                {
                    var p = new ParametroDatabase(global::Android.App.Application.Context).GetItem(key);
                    ResizeImage(50, 50, Convert.FromBase64String(p.Value));
                    return p != null ? Convert.FromBase64String(p.Value) : null;
                }

                new ParametroDatabase(global::Android.App.Application.Context).SaveItem(new Parametro() { Name = key, Value = Convert.ToBase64String(ResizeImage(50, 50, value)) });
            }
            catch (System.Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// A missing key reads as an empty string, while a write and a failure both return null, so
        /// the result cannot tell them apart.
        /// </summary>
        private static string StringParametro(string key, string value, Context context)
        {
            try
            {
                if (value == null)
                {
                    var p = new ParametroDatabase(context).GetItem(key);

                    return p != null ? p.Value : string.Empty;
                }

                new ParametroDatabase(context).SaveItem(new Parametro() { Name = key, Value = value });
            }
            catch (System.Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// A missing key gives null, but text that does not parse gives DateTime.MinValue, because
        /// TryParse sets its out value to the default. A write stores value.ToString() in the
        /// current culture, and a later read parses it back.
        /// </summary>
        private static DateTime? DateParametro(string key, DateTime? value, Context context)
        {
            try
            {
                if (value == null)
                {
                    var p = new ParametroDatabase(context).GetItem(key);

                    if (p == null) return null;
                    DateTime v;
                    DateTime.TryParse(p.Value, out v);
                    return v;
                }

                new ParametroDatabase(context).SaveItem(new Parametro() { Name = key, Value = value.ToString() });
                return value.Value;
            }
            catch (System.Exception ex)
            {
            }
            return null;
        }

        private static int IntParametro(string key, string value, int defaultValue, Context context)
        {
            try
            {
                if (value == null)
                {
                    var p = new ParametroDatabase(context).GetItem(key);
                    int valor = defaultValue;

                    // When p is null, the && short-circuits and the default is returned; otherwise
                    // TryParse fills valor.
                    return p != null && Int32.TryParse(p.Value, out valor) ? valor : defaultValue;
                }

                new ParametroDatabase(context).SaveItem(new Parametro() { Name = key, Value = value });
                // A write returns 1 whatever value was stored.
                return 1;
            }
            catch (System.Exception ex)
            {
            }
            return defaultValue;
        }

        private static bool BoolParametro(string key, bool? value, bool defaultValue, Context context)
        {
            try
            {
                if (value == null)
                {
                    var p = new ParametroDatabase(context).GetItem(key);
                    bool valor = defaultValue;

                    return p != null && bool.TryParse(p.Value, out valor) ? valor : defaultValue;
                }

                new ParametroDatabase(context).SaveItem(new Parametro() { Name = key, Value = value.ToString() });
                // A write returns true even when false was stored.
                return true;
            }
            catch (System.Exception ex)
            {
            }
            return defaultValue;
        }

        /// <summary>
        /// Local hour of day, 0 to 23.
        /// </summary>
        public static int Hora
        {
            get { return DateTime.Now.Hour; }
        }

        /// <summary>
        /// Returns null when the bytes are not a decodable image; otherwise scales to exactly width
        /// x height, ignoring aspect ratio, with filtering. PNG is lossless, so the quality
        /// argument of 0 has no effect.
        /// </summary>
        public static byte[] ResizeImage(int width, int height, byte[] stPhotoPath)
        {
            using (Bitmap resizedBitmap = global::Android.Graphics.BitmapFactory.DecodeByteArray(stPhotoPath, 0, stPhotoPath.Length))
            {
                if (resizedBitmap != null)
                {
                    using (Bitmap bitmap = Bitmap.CreateScaledBitmap(resizedBitmap, width, height, true))
                    using (var ms = new System.IO.MemoryStream())
                    {
                        bitmap.Compress(Bitmap.CompressFormat.Png, 0, ms);
                        return ms.ToArray();
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// SQLite row for a question with its passage and answer, keyed by an auto-increment ID plus a
    /// Guid and GuidLicaoDia string.
    /// </summary>
    public class Pergunta
    {
        public Pergunta() { }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Guid { get; set; }
        public string Questao { get; set; }
        public string Passagem { get; set; }
        public string GuidLicaoDia { get; set; }
        public string Resposta { get; set; }
    }
}
