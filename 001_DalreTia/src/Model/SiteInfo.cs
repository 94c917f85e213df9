/*
 * Plain record of seven public string fields describing a measurement site, with no behavior or
 * validation.
 */
using System.Windows.Media.Media3D;

using DalreTia.Model;
using System.Windows;
using System.Data.SQLite;


namespace DalreTia.Model
{
    public struct SiteInfo
    {
        public string siteName;
        public string stationNumber;
        public string location;
        public string party;
        public string boatMotor;
        public string measNumber;
        public string comments;
    }
}
