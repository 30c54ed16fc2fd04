/*
 * Describes one image server by URL and integer priority. Servers can sort with the highest
 * priority first. Value equality compares Url and Priority, and GetHashCode is built from the same
 * two members, so equal servers hash alike in sets and dictionaries.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
	[Serializable]
	[DataContract]
	public class ImageServer
	{
		[DataMember]
		public string Url { get; set; }

		[DataMember]
		public int Priority { get; set; }

		public ImageServer(string url, int priority)
		{
			Url = url;
			Priority = priority;
		}
			
		public override string ToString()
		{
			return "ImageServer (" + Url + ", " + Priority + ")";
		}

		public static int PriorityComparator(ImageServer first, ImageServer second)
		{
			if(first.Priority != second.Priority)
			{
				// Descending order. For priorities 2 and 7, 2 <= 7 gives 1, so the server with 7
				// sorts first.
				return first.Priority <= second.Priority ? 1 : -1;
			}
			return 0;
		}

		protected bool Equals(ImageServer other)
		{
			// Uses ordinal string equality, so URLs that differ only in case are not equal.
			return string.Equals(Url, other.Url) && Priority == other.Priority;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// The exact runtime type must match, so a subclass instance never equals a plain
			// ImageServer.
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((ImageServer) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Both inputs are settable properties, so the hash stays stable only while Url and
				// Priority are left unchanged, for example while the server is stored in a hash
				// set.
				return ((Url != null ? Url.GetHashCode() : 0) * 397) ^ Priority;
			}
		}
	}
}
