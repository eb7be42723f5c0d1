/*
 * Cleans up one localized resource file in place. Rebuild takes the culture from the file name and
 * parses the XML into a ResourcePackage through GetResoursePackage. It then sets the package
 * culture to match the name, drops entries that have neither text nor image, and writes the file
 * back through SaveResoursePackage. Rebuild returns true only when every entry was empty and
 * nothing was saved.
 */
namespace ResourcePackageRebuilder
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text.RegularExpressions;
	using System.Xml;
	using Terrasoft.Common;
	using System.Text;

	public static class ResourcePackageRebuilder
	{
		#region Fields: Private

		/// <summary>
		/// Captures the text between "resource." and the final dot-separated word:
		/// "resource.en-US.xml" gives "en-US", while "resource.xml" does not match and yields an
		/// empty culture.
		/// </summary>
		private static Regex _cultureFromResourceFileName = new Regex(@"^resource\.(?<Culture>.*?)\.\w+$");

		#endregion
		
		#region Methods: Private

		private static void SaveResoursePackage(ResourcePackage resource, string filePath)
		{
			var encodingName = @"version=""1.0"" encoding=""utf-8""";
			using (var writer = new XmlResourceWriter(filePath, Encoding.UTF8)) {
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 1;
				writer.IndentChar = '\t';
				// The declaration and the opening Resources element are written here, and the
				// package writes its content beneath that element.
				writer.WriteProcessingInstruction("xml", encodingName);
				writer.WriteStartElement("Resources");
				resource.WriteXml(writer);
			}
		}
		private static string FindCultureNameFromFileName(string path) {
			var fileName = Path.GetFileName(path);
			var match = _cultureFromResourceFileName.Match(fileName);
			var cultureName = match.Success ? match.Groups["Culture"].Value : string.Empty;
			return cultureName;
		}

		#endregion

		#region Methods: Public

		public static bool Rebuild(string path)
		{
			try {
				var cultureName = FindCultureNameFromFileName(path);
				if (string.IsNullOrEmpty(cultureName)) {
					Console.WriteLine(@"Культура в имени файла {0} не обнаружена!", path);
					return false;
				}
				var content = File.ReadAllText(path);
				var package = GetResoursePackage(content);
				if (package.Culture.Name != cultureName) {
					package.Culture = new System.Globalization.CultureInfo(cultureName);
					Console.WriteLine(@"Культура в файле {0} была заменена на {1}", path, cultureName);
				}
				var removeIndexes = new List<int>();
				for (var i = 0; i < package.RootGroup.Items.Count; i++) {
					var resourceItem = package.RootGroup.Items[i];
					if (resourceItem.StringValue == string.Empty && resourceItem.ImageValue == null) {
						removeIndexes.Add(i);
					}
				}
				// When every entry is empty, including when there are none, the file is left
				// unsaved and true is returned; an exception below returns false.
				if (removeIndexes.Count == package.RootGroup.Items.Count) {
					return true;
				}
				// Removing from the highest index down keeps the other indexes valid; with indexes
				// 1 and 3, removing 1 first would shift item 3 to position 2.
				removeIndexes.Sort();
				removeIndexes.Reverse();
				foreach (var index in removeIndexes) {
					package.RootGroup.Items.RemoveAt(index);
				}
				SaveResoursePackage(package, path);
				return false;
			} catch (Exception) {
				return false;
			}
		}
		private static ResourcePackage GetResoursePackage(string resourceXml)
		{
			var resourcePackage = new ResourcePackage();
			using (var memoryStream = new MemoryStream()) {
				using (var streamWriter = new StreamWriter(memoryStream)) {
					streamWriter.Write(resourceXml);
					streamWriter.Flush();
					// Rewinds the stream so the reader starts at the text that was just written.
					memoryStream.Position = 0;
					using (var resourceReader = new XmlResourceReader(memoryStream)) {
						// Skips the declaration and anything else before the first Resources
						// element, so ReadXml begins there.
						resourceReader.ReadToFollowing("Resources");
						resourcePackage.ReadXml(resourceReader);
					}
				}
			}
			return resourcePackage;
		}

		#endregion
	}
}
