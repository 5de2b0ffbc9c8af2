/*
 * Pairs a project path with a CreateDirectory flag, and the constructor stores both values exactly
 * as given.
 */
using System;

namespace iSMP3Configurator.Model
{
    public class ProjectInfo
    {
        public String Path { get; set; }
        public Boolean CreateDirectory { get; set; }

        public ProjectInfo(string path, bool createdir)
        {
            this.Path = path;
            this.CreateDirectory = createdir;
        }
    }
}
