/*
 * Reads the base map URL from appSettings on each access; HasBaseMapUrl is false when the key is
 * missing or its value is empty.
 */
using System;
using System.Configuration;

namespace SMART.GeometryExtractor
{
    /// <summary>
    /// Settings from the appSettings of App.config.
    /// </summary>
    public static class Config
    {
        public static String BaseMapURL
        {
            get { return ConfigurationManager.AppSettings["BaseMapURL"]; }
        }

        public static Boolean HasBaseMapUrl
        {
            get { return !String.IsNullOrEmpty(BaseMapURL); }
        }
    }
}
