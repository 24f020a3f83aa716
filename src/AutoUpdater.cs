/*
 * Holds update details as a plain mutable record: an address, a timestamp, a version and a file
 * name, each kept in a private field behind an unchecked get/set property. Until assigned, the
 * strings are null and UpdateTime is DateTime.MinValue.
 */
using System;

namespace CaldeRia
{
    public class AutoUpdater
    {
        private string m_URLAddres;
        private DateTime m_UpdateTime;
        private string m_UpdateVersion;
        private string m_UpdateFile;
        public string URLAddres
        {
            get { return this.m_URLAddres; }
            set { this.m_URLAddres = value; }
        }
        public DateTime UpdateTime
        {
            get { return this.m_UpdateTime; }
            set { this.m_UpdateTime = value; }
        }
        public string Version
        {
            get { return this.m_UpdateVersion; }
            set { this.m_UpdateVersion = value; }
        }
        public string UpdateFile
        {
            get { return this.m_UpdateFile; }
            set { this.m_UpdateFile = value; }
        }
    }
}
