// Stand-in for the maker's resource library that ResourcePackageRebuilder.cs imports, which is not
// fetched: only the members it calls, over a plain XML of its own:
// <Resources Culture="en-US"><Item Name="Caption" Value="text" /><Item Name="Logo" Image="..." /></Resources>
namespace Terrasoft.Common
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Xml;

	public class ResourceItem
	{
		public string Name { get; set; }

		public string StringValue { get; set; }

		public string ImageValue { get; set; }
	}

	public class ResourceGroup
	{
		public List<ResourceItem> Items { get; } = new List<ResourceItem>();
	}

	public class ResourcePackage
	{
		public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

		public ResourceGroup RootGroup { get; } = new ResourceGroup();

		/// <summary>Reads the Resources element the reader stands on, its items included.</summary>
		public void ReadXml(XmlReader reader)
		{
			Culture = new CultureInfo(reader.GetAttribute("Culture") ?? string.Empty);
			using (var items = reader.ReadSubtree()) {
				while (items.ReadToFollowing("Item")) {
					RootGroup.Items.Add(new ResourceItem {
						Name = items.GetAttribute("Name"),
						StringValue = items.GetAttribute("Value"),
						ImageValue = items.GetAttribute("Image")
					});
				}
			}
		}

		/// <summary>Writes the culture and the items into the Resources element the caller opened.</summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("Culture", Culture.Name);
			foreach (var item in RootGroup.Items) {
				writer.WriteStartElement("Item");
				writer.WriteAttributeString("Name", item.Name);
				if (item.StringValue != null) {
					writer.WriteAttributeString("Value", item.StringValue);
				}
				if (item.ImageValue != null) {
					writer.WriteAttributeString("Image", item.ImageValue);
				}
				writer.WriteEndElement();
			}
		}
	}

	public class XmlResourceReader : XmlTextReader
	{
		public XmlResourceReader(Stream stream) : base(stream) {
		}
	}

	public class XmlResourceWriter : XmlTextWriter
	{
		public XmlResourceWriter(string path, Encoding encoding) : base(path, encoding) {
		}
	}
}
