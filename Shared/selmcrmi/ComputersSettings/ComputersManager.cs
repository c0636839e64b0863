using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace selmcrmi.ComputersSettings
{
    public class ComputerInfo
    {
        public string Name;
        public int GroupId;
    }

    public class ComputerGroupInfo
    {
        public int Id;
        public string Name;
    }

    /// <summary>
    /// The program's computers and their groups, kept in Computers.xml in the data folder:
    /// &lt;computers&gt;&lt;group id="1" name=""/&gt;&lt;computer name="" group="1"/&gt;&lt;/computers&gt;
    /// </summary>
    public class ComputersManager
    {
        private XElement Settings()
        {
            return XDocument.Load(Path.Combine(new GlobalConfig().DataFolder, "Computers.xml")).Root;
        }

        /// <summary>
        /// The computer of that name (in any case), or null.
        /// </summary>
        public ComputerInfo GetComputerByName(string name)
        {
            return Settings().Elements("computer")
                .Where(c => String.Equals((string)c.Attribute("name"), name, StringComparison.OrdinalIgnoreCase))
                .Select(c => new ComputerInfo { Name = (string)c.Attribute("name"), GroupId = (int)c.Attribute("group") })
                .FirstOrDefault();
        }

        /// <summary>
        /// The group of that id, or null.
        /// </summary>
        public ComputerGroupInfo GetGroup(int id)
        {
            return Settings().Elements("group")
                .Where(g => (int)g.Attribute("id") == id)
                .Select(g => new ComputerGroupInfo { Id = id, Name = (string)g.Attribute("name") })
                .FirstOrDefault();
        }
    }
}
