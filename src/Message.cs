/*
 * Plain data object for a message with text, author name, date and an approval flag, plus the Guid
 * strings GuidLicao, Guid, GuidComentarioChild and GuidUser; unlike the other models it has no
 * SQLite attributes.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using Android.Content;
using Android.Graphics;

namespace EscolaSabatina.Android
{
    public class Message
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string Nome { get; set; }
        public DateTime Data { get; set; }
           
        public string GuidLicao { get; set; }

        public string Guid { get; set; }

        public string GuidComentarioChild { get; set; }

        public string GuidUser { get; set; }

        public bool Aprovado { get; set; }
    }
}
