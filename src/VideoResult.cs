/*
 * Response shape that pairs a lesson with its list of videos, plus a result flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EscolaSabatina.Android
{
    public class VideoResult
    {
        public bool result { get; set; }
        public Licao licao { get; set; }
        public List<Video> videos { get; set; }
    }
}
