// Replacement for iText 7's kernel (not served): the members that WaterMarkPdf calls. A document
// opens its source through PDFsharp, pages are drawn on with PDFsharp's XGraphics, and Close
// writes the result to the writer's path.
using System;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf.IO;

namespace iText.Kernel.Pdf
{
	public class PdfReader
	{
		internal string Path { get; }
		public PdfReader(string path) { Path = path; }
	}

	public class PdfWriter
	{
		internal string Path { get; }
		public PdfWriter(string path) { Path = path; }
	}

	public class PdfStream
	{
	}

	public class PdfResources
	{
	}

	public class PdfPage
	{
		internal PdfSharp.Pdf.PdfPage Page { get; }
		internal PdfPage(PdfSharp.Pdf.PdfPage page) { Page = page; }

		/// <summary>A new content stream under the page's own content.</summary>
		public PdfStream NewContentStreamBefore() => new PdfStream();
	}

	public class PdfDocument
	{
		readonly PdfSharp.Pdf.PdfDocument document;
		readonly PdfWriter writer;

		public PdfDocument(PdfReader reader, PdfWriter writer)
		{
			document = PdfSharp.Pdf.IO.PdfReader.Open(reader.Path, PdfDocumentOpenMode.Modify);
			this.writer = writer;
		}

		public PdfPage GetFirstPage() => GetPage(1);
		public int GetNumberOfPages() => document.PageCount;

		/// <summary>Pages are numbered from 1.</summary>
		public PdfPage GetPage(int pageNumber) => new PdfPage(document.Pages[pageNumber - 1]);

		/// <summary>
		/// An empty Rectangle is returned with no size in it, unlike iText, which gives the
		/// document's default page size.
		/// </summary>
		public iText.Kernel.Geom.Rectangle GetDefaultPageSize() => new iText.Kernel.Geom.Rectangle();

		public void Close()
		{
			document.Save(writer.Path);
			document.Close();
		}
	}
}

namespace iText.Kernel.Geom
{
	public class Rectangle
	{
	}
}

namespace iText.Kernel.Colors
{
	public class Color
	{
		internal XColor Value { get; }
		internal Color(XColor value) { Value = value; }
	}

	public static class ColorConstants
	{
		public static readonly Color RED = new Color(XColor.FromArgb(255, 0, 0));
	}
}

namespace iText.Kernel.Pdf.Extgstate
{
	public class PdfExtGState
	{
		internal float FillOpacity { get; private set; } = 1;

		public PdfExtGState SetFillOpacity(float opacity)
		{
			FillOpacity = opacity;
			return this;
		}
	}
}

namespace iText.Kernel.Pdf.Canvas
{
	using System.Collections.Generic;
	using iText.Kernel.Colors;
	using iText.Kernel.Pdf.Extgstate;

	public class PdfCanvas
	{
		readonly Stack<(Color, float)> states = new Stack<(Color, float)>();
		internal PdfPage Page { get; }
		internal Color FillColor { get; private set; } = new Color(XColors.Black);
		internal float FillOpacity { get; private set; } = 1;

		public PdfCanvas(PdfPage page) { Page = page; }
		/// <summary>
		/// All three arguments are ignored and Page stays null, unlike iText, where this canvas
		/// draws into the given stream with the given resources.
		/// </summary>
		public PdfCanvas(PdfStream stream, PdfResources resources, PdfDocument document) { }

		public PdfCanvas SetFillColor(Color color)
		{
			FillColor = color;
			return this;
		}

		public PdfCanvas SaveState()
		{
			states.Push((FillColor, FillOpacity));
			return this;
		}

		public PdfCanvas SetExtGState(PdfExtGState state)
		{
			FillOpacity = state.FillOpacity;
			return this;
		}

		public PdfCanvas RestoreState()
		{
			(FillColor, FillOpacity) = states.Pop();
			return this;
		}
	}
}

namespace iText.IO.Font
{
	public class FontProgram
	{
		internal string Name { get; }
		internal FontProgram(string name) { Name = name; }
	}

	public static class FontProgramFactory
	{
		/// <summary>
		/// Only the name is kept and no font file is read, unlike iText, which loads the font
		/// program and throws when it cannot be found.
		/// </summary>
		public static FontProgram CreateFont(string name) => new FontProgram(name);
	}
}

namespace iText.Kernel.Font
{
	using iText.IO.Font;

	public class PdfFont
	{
		internal string Name { get; }
		internal PdfFont(string name) { Name = name; }
	}

	public static class PdfFontFactory
	{
		public static PdfFont CreateFont(FontProgram program)
		{
			SystemFontResolver.Install();
			return new PdfFont(program.Name);
		}
	}

	/// <summary>PDFsharp has no fonts of its own on Linux: every face is drawn with an installed
	/// sans-serif font (DejaVu Sans from Debian's fonts-dejavu-core, else Liberation Sans).</summary>
	class SystemFontResolver : IFontResolver
	{
		static readonly string[] Candidates = { "DejaVuSans.ttf", "LiberationSans-Regular.ttf" };

		internal static void Install()
		{
			if (GlobalFontSettings.FontResolver == null)
				GlobalFontSettings.FontResolver = new SystemFontResolver();
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo("sans");

		public byte[] GetFont(string faceName)
		{
			string file = new[] { "/usr/share/fonts", "/usr/local/share/fonts" }.Where(Directory.Exists)
				.SelectMany(d => Directory.EnumerateFiles(d, "*.ttf", SearchOption.AllDirectories))
				.FirstOrDefault(f => Candidates.Contains(Path.GetFileName(f)))
				?? throw new FileNotFoundException("no sans-serif TrueType font installed (Debian package fonts-dejavu-core)");
			return File.ReadAllBytes(file);
		}
	}
}
