/*
 * Response of the quarter list that TrimestreAsync stores when result is true.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace EscolaSabatina.Android
{
    public class TrimestreResult
    {
        public bool result { get; set; }
        public List<Trimestre> data { get; set; }
    }
}
