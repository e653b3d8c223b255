/*
 * Menu entry pairing a title and icon source with a target Type.
 */
using System;
namespace EscolaSabatina.Android
{
    public class MenuItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
