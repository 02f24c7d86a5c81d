/*
 * Event payload that carries a single Path and nothing else.
 */
using GartaLin.Classes.Path;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowErrorPathCmd
    {
        public Path path;
    }
}
