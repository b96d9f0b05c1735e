/*
 * Plain record of one technician's stored attributes and permission flags, with two static lists
 * shared across the app.
 */
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker;
using System;
using System.ComponentModel;

namespace FieldSeeker.Models
{
    public class Technician
    {
        public int OBJECTID { get; set; }
        public string NAME {get;set;}
        public string ALTID {get;set;}
        public string USERNAME {get;set;}
        public string PASSWORD {get;set;}
        public string ROLE {get;set;}
        public string DESCRIPTION {get;set;}
        /// <summary>
        /// ACTIVE is an int, not a bool, and reads 0 when never set.
        /// </summary>
        public int ACTIVE {get;set;}
        public DateTime HIREDATE {get;set;}
        public DateTime TERMDATE {get;set;}
        public string EMERGENCY_CONTACT {get;set;}
        public string PHONEWORK {get;set;}
        public string PHONEWORKEXT {get;set;}
        public string PHONEPAGER {get;set;}
        public string PHONEHOME {get;set;}
        public string PHONECELL {get;set;}
        public string ADDRESS {get;set;}
        public string CITY {get;set;}
        public string STATE {get;set;}
        public string POSTALCODE {get;set;}
        public string SUPERVISOR {get;set;}
        public string SHORTNAME {get;set;}
        public string OFFICE {get;set;}
        public string ZONE {get;set;}
        public string TRUCK {get;set;}
        public Guid GlobalID {get;set;}
        public DateTime CreationDate {get;set;}
        public string Creator {get;set;}
        public DateTime EditDate {get;set;}
        public string Editor {get;set;}
        /// <summary>
        /// AllowDelete and AllowEdit default to false, so a record that was never filled in permits
        /// neither.
        /// </summary>
        public bool AllowDelete { get; set; }
        public bool SdDelete { get; set; }
        public bool AllowEdit { get; set; }
        /// <summary>
        /// Both static lists start empty rather than null and live for the whole process; they hold
        /// references, so an instance added to both lists is the same object in each, and edits
        /// show in both.
        /// </summary>
        public static List<Technician> TechnicianList = new List<Technician>();
        public static List<Technician> TechnicianSelectedList = new List<Technician>();
    }
}
