/*
 * Entity for a release's name, number text, description and date; inside this namespace it hides
 * System.Version.
 */
using System;

namespace GARBEMEX.Models
{
    public class Version
    {
        public int VersionId { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Description { get; set; }

        public DateTime ReleaseDate { get; set; }
    }
}
