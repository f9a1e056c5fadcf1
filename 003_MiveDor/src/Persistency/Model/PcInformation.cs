/*
 * Holds PC-side version numbers, a spare value and a serial number as nullable ints, plus an
 * upload date, all through plain get/set properties with no checks.
 */
using System;

namespace Persistency.Model
{
	public class PcInformation
	{
		private Nullable<int> _PcInfoID;
		private Nullable<int> _MajorVersion;
		private Nullable<int> _MinorVersion;
		private Nullable<int> _SQLiteVersion;
		private Nullable<int> _Spare;
		private Nullable<int> _SerialNumber;
		/// <summary>
		/// MinValue equals the DateTime default, so the field reads the same with or without this
		/// initializer.
		/// </summary>
		private DateTime _UploadDate = DateTime.MinValue;

		public Nullable<int> PcInfoID {
			get { return _PcInfoID; }
			set { _PcInfoID = value; }
		}

		public Nullable<int> MajorVersion {
			get { return _MajorVersion; }
			set { _MajorVersion = value; }
		}

		public Nullable<int> MinorVersion {
			get { return _MinorVersion; }
			set { _MinorVersion = value; }
		}

		public Nullable<int> SQLiteVersion {
			get { return _SQLiteVersion; }
			set { _SQLiteVersion = value; }
		}

		public Nullable<int> Spare {
			get { return _Spare; }
			set { _Spare = value; }
		}

		public Nullable<int> SerialNumber {
			get { return _SerialNumber; }
			set { _SerialNumber = value; }
		}

		public DateTime UploadDate {
			get { return _UploadDate; }
			set { _UploadDate = value; }
		}

		public static string className {
			get { return "PcInformation"; }
		}

		/// <summary>
		/// The class derives directly from object, so base.ToString() appends the full type name
		/// "Persistency.Model.PcInformation". PcInfoID, Spare and UploadDate are left out, and null
		/// numbers print as empty text.
		/// </summary>
		public override string ToString ()
		{
			return String.Format ("MajorVersion {0}, MinorVersion {1}, SQLiteVersion {2}, SerialNumber {3}, {4}", _MajorVersion, _MinorVersion, _SQLiteVersion, _SerialNumber, base.ToString ());
		}
	}
}
