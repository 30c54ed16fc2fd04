/*
 * Height-and-width pair usable by both binary and data-contract serialization; the constructor
 * takes height first but ToString prints width first, so ImageSize(400, 800) gives "800x400".
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.UtilsFolder
{
	[Serializable]
	[DataContract]
	public class ImageSize
	{
		public ImageSize(int height, int width)
		{
			this.Height = height;
			this.Width = width;
		}

		[DataMember]
		public int Height { get; set; }

		[DataMember]
		public int Width { get; set; }

		public override string ToString()
		{
			return Width + "x" + Height;
		}
	}
}
