// Replacement for iText 7's layout (not served): the members that WaterMarkPdf calls, drawing the
// paragraph's text on a page through PDFsharp's XGraphics.
using System;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using PdfSharp.Drawing;

namespace iText.Layout.Properties
{
	public enum TextAlignment { LEFT, CENTER, RIGHT, JUSTIFIED, JUSTIFIED_ALL }
	public enum VerticalAlignment { TOP, MIDDLE, BOTTOM }
}

namespace iText.Layout.Element
{
	public class Paragraph
	{
		internal string Text { get; }
		internal PdfFont Font { get; private set; }
		internal float FontSize { get; private set; } = 12;

		public Paragraph(string text) { Text = text; }

		public Paragraph SetFont(PdfFont font)
		{
			Font = font;
			return this;
		}

		public Paragraph SetFontSize(float size)
		{
			FontSize = size;
			return this;
		}
	}
}

namespace iText.Layout
{
	using iText.Layout.Element;
	using iText.Layout.Properties;

	public class Canvas
	{
		readonly PdfCanvas canvas;

		public Canvas(PdfCanvas canvas, PdfDocument document, iText.Kernel.Geom.Rectangle size) { this.canvas = canvas; }

		/// <summary>Draws the text at (x, y) in PDF points from the page's lower-left corner, aligned
		/// as asked, turned by angle radians, in the canvas's fill colour and opacity.</summary>
		public Canvas ShowTextAligned(Paragraph paragraph, float x, float y, int pageNumber, TextAlignment textAlign, VerticalAlignment vertAlign, float angle)
		{
			PdfSharp.Pdf.PdfPage page = canvas.Page.Page;
			using XGraphics graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append);
			var font = new XFont(paragraph.Font?.Name ?? "Helvetica", paragraph.FontSize);
			XSize size = graphics.MeasureString(paragraph.Text, font);
			double left = textAlign == TextAlignment.CENTER ? -size.Width / 2 : textAlign == TextAlignment.RIGHT ? -size.Width : 0;
			double baseline = vertAlign == VerticalAlignment.TOP ? size.Height : vertAlign == VerticalAlignment.MIDDLE ? size.Height / 2 : 0;
			graphics.TranslateTransform(x, page.Height.Point - y);
			graphics.RotateTransform(-angle * 180 / Math.PI);
			XColor color = XColor.FromArgb((int)(canvas.FillOpacity * 255), canvas.FillColor.Value);
			graphics.DrawString(paragraph.Text, font, new XSolidBrush(color), new XPoint(left, baseline), XStringFormats.BaseLineLeft);
			return this;
		}
	}
}
