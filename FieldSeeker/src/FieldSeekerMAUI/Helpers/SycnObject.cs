/*
 * Pairs an area name with the date it was stored.
 */
using System;

namespace FieldSeekerMAUI.Helpers
{
	public class SycnObject
	{
		public string Area { get; set; }
		public DateTime StoredDate { get; set; }
	}

}
