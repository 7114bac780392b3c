/*
 * Turns HTML parsed by HtmlAgilityPack into an Android SpannableStringBuilder, where images and
 * embedded videos first appear as placeholder spans over a single space character.
 * HtmlToSpannedConverter walks the node tree and appends text to one shared builder. It opens an
 * element with a zero-length marker span (Start) and later closes it by swapping that marker for a
 * styling span (End); paragraph spans are trimmed at the end of Convert. DownloadImages and
 * DownloadForPreview then run asynchronously over the result. They resolve each VideoSpan through
 * an oEmbed JSON request into a bold title, a thumbnail placeholder and a link, and replace each
 * DownloadableImage with an HtmlImageSpan from cache or network, notifying a callback on the UI
 * thread. CleanupImages reverses the last step, turning loaded images back into sized
 * placeholders.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Graphics.Drawables.Shapes;
using HtmlAgilityPack;
using MySites.Core;
using JavaObject = Java.Lang.Object;

namespace MySites.Android.Utils.Html
{
	internal static partial class HtmlToSpansConverter
	{
		/// <summary>
		/// Builds a new converter for every call, so no parsing state carries over between
		/// documents. maxImagesNumber is one budget shared by images and video placeholders,
		/// because StartImg, TryGetVideoControl and ParseVkVideo all decrement the same counter.
		/// </summary>
		public static SpannableStringBuilder FromHtml(string source, double desiredWidth, bool parseImages,
			string host, int maxImagesNumber = int.MaxValue)
		{
			var document = new HtmlDocument();
			document.LoadHtml(source);
			var converter = new HtmlToSpannedConverter(document, desiredWidth, parseImages, host, maxImagesNumber);
			return converter.Convert();
		}

		/// <summary>
		/// Same conversion for a document that is already parsed. The caller keeps ownership of the
		/// HtmlDocument, and the converter only reads it.
		/// </summary>
		public static SpannableStringBuilder FromHtml(HtmlDocument document, double desiredWidth, bool parseImages,
			string host, int maxImagesNumber = int.MaxValue)
		{
			var converter = new HtmlToSpannedConverter(document, desiredWidth, parseImages, host, maxImagesNumber);
			return converter.Convert();
		}

		/// <summary>
		/// Swaps each loaded HtmlImageSpan back to a DownloadableImage over the same characters, so
		/// a later DownloadImages call can load it again. The placeholder gets the loaded
		/// drawable's intrinsic size, so the layout keeps its height while the bitmap is gone. The
		/// spans are copied to a list first because spans are removed inside the loop.
		/// </summary>
		public static void CleanupImages(SpannableStringBuilder spannable)
		{
			if (spannable == null) return;

			foreach (var img in spannable.GetSpans(0, spannable.Length(), Java.Lang.Class.FromType(typeof(HtmlImageSpan))).ToList())
			{
				var imageUri = ((HtmlImageSpan)img).ImageUri;
				var start = spannable.GetSpanStart(img);
				var end = spannable.GetSpanEnd(img);

				// A span that is detached (start -1) or covers no characters is left in place
				// untouched.
				if (start < 0 || end <= start) continue;

				var spanToSave = new DownloadableImage(imageUri, ((HtmlImageSpan)img).MaxImagesWidth, ((HtmlImageSpan)img).DesiredWidth);
				spannable.SetSpan(spanToSave, start, end, SpanTypes.InclusiveExclusive);
				spannable.RemoveSpan(img);

				// The old span is still reachable through img after RemoveSpan, so its drawable
				// size can be read here. Dispose must stay after this line.
				spanToSave.SetSize(((HtmlImageSpan)img).Drawable.IntrinsicWidth, ((HtmlImageSpan)img).Drawable.IntrinsicHeight);

				img.Dispose();
			}
		}

		/// <summary>
		/// Runs two passes. First, each VideoSpan's JSON is fetched. On HTTP 200 the marker is
		/// replaced by a block inserted at its position: a bold title line, a thumbnail placeholder
		/// and a link over the whole block. A non-200 reply leaves the marker as it is. Second,
		/// every DownloadableImage is taken from the cache or downloaded and replaced by an
		/// HtmlImageSpan. A cancelled token makes the method return at once and leaves the
		/// remaining placeholders. Nothing runs while the downloader is paused.
		/// </summary>
		public static async System.Threading.Tasks.Task DownloadImages(SpannableStringBuilder spannable, Action<ISpannable> imageDownloadedCallback, System.Threading.CancellationTokenSource tokenSource, bool useMemoryCache = false, bool forPreviewItem = false)
		{
			if (ImagesDownloader.Instance.Paused) return;

			var videoSpans = spannable.GetSpans(0, spannable.Length(), Java.Lang.Class.FromType(typeof(HtmlToSpannedConverter.VideoSpan)));
			foreach (var videoSpan in videoSpans.ToList())
			{
				if (tokenSource.IsCancellationRequested) return;

				var downloadableVideoInfo = (HtmlToSpannedConverter.VideoSpan)videoSpan;

				var videoSpanPos = spannable.GetSpanStart(downloadableVideoInfo);

				// No try block surrounds this call or the JSON parsing, so any exception from them
				// ends the whole method.
				var res = await HttpUtils.DownloadContent(downloadableVideoInfo.JsonUri, tokenSource.Token, null);

				if (res.ResponseStatusCode == System.Net.HttpStatusCode.OK)
				{
					spannable.RemoveSpan(downloadableVideoInfo);
					// The indexer lookups below throw if the JSON lacks a key that the chosen
					// video type reads.
					var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(res.Content);
					// The marker has already been removed, so a JSON body of null drops this video
					// from the text.
					if (dict == null) continue;

					var imgUrl = downloadableVideoInfo.ImgUrl;
					string title = null;
					string videoUrl = null;
					switch (downloadableVideoInfo.VideoToProcess)
					{
						case HtmlToSpannedConverter.VideoType.Coub:
							imgUrl = dict["thumbnail_url"];
							title = dict["title"];
							videoUrl = dict["url"];
							break;
						case HtmlToSpannedConverter.VideoType.Youtube:
							title = dict["title"];
							// The YouTube thumbnail stays the one built at parse time from the
							// video id; only the title comes from the response.
							videoUrl = $"http://www.youtube.com/watch?v={downloadableVideoInfo.VideoId}";
							break;
						case HtmlToSpannedConverter.VideoType.Vimeo:
							title = dict["title"];
							imgUrl = dict["thumbnail_url"];
							videoUrl = "https://vimeo.com/" + dict["uri"];
							break;
					}

					var sb = new SpannableStringBuilder();
					// Example: the title "Clip" gives "Clip\n" in bold over 0..5. The space at
					// 5..6 then carries the thumbnail placeholder, and the URLSpan covers 0..6.
					sb.Append(title + "\n");
					sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, sb.Length(), SpanTypes.ExclusiveExclusive);

					var imgSpanBeginPos = sb.Length();
					sb.Append(" ");
					var imgSpanEndPos = sb.Length();

					// A desired width of -1 means the markup gave no width. The width limit is
					// cast from double to int.
					var spanImage = new DownloadableImage(new Uri(imgUrl), (int)downloadableVideoInfo.MaxImagesWidth, -1);
					sb.SetSpan(spanImage, imgSpanBeginPos, imgSpanEndPos, SpanTypes.InclusiveExclusive);

					if (videoUrl != null)
					{
						var span = new URLSpan(videoUrl);
						sb.SetSpan(span, 0, sb.Length(), SpanTypes.ExclusiveExclusive);
					}
					// The block goes in at the marker's old start, before the space character that
					// the VideoSpan covered. That space stays in the text.
					spannable.Insert(videoSpanPos, sb);
				}
			}

			// The spans are read after the video pass, so the thumbnails just inserted are loaded
			// in this same call.
			var imageSpans = spannable.GetSpans(0, spannable.Length(), Java.Lang.Class.FromType(typeof (DownloadableImage)));

			// The count is taken once. The callback fires per image only when the text holds at
			// most 10 placeholders, so larger texts get no per-image callback from this method.
			var spansCount = imageSpans.Length;

			foreach (var span in imageSpans.ToList())
			{
				if (tokenSource.IsCancellationRequested) return;

				var downloadableImage = (DownloadableImage)span;

				// In preview mode, images whose placeholder starts after character 192 are not
				// loaded; this matches the default preview length of DownloadForPreview.
				if (forPreviewItem && spannable.GetSpanStart(downloadableImage) > 192)
				{
					continue;
				}

				// A null result means a cache miss, and the else branch then downloads the image.
				var bm = await ImagesDownloader.Instance.TryGetImageFromCache(downloadableImage.ImageUri,
							   downloadableImage.MaxImagesWidth, downloadableImage.DesiredWidth, tokenSource.Token, useMemoryCache);

				if (tokenSource.IsCancellationRequested)
				{
					return;
				}

				if (bm != null)
				{
					var start = spannable.GetSpanStart(downloadableImage);
					var end = spannable.GetSpanEnd(downloadableImage);

					// The placeholder may have been removed or emptied while awaiting. In that
					// case the bitmap is not placed, but the callback below still runs.
					if (start >= 0 && end > start)
					{
						var imageSpan = new HtmlImageSpan(downloadableImage.MaxImagesWidth, downloadableImage.DesiredWidth);
						imageSpan.SetBitmap(bm, downloadableImage.ImageUri);

						// The loaded span is ExclusiveExclusive, so text inserted at its edges
						// does not widen it, unlike the InclusiveExclusive placeholder.
						spannable.SetSpan(imageSpan, start, end, SpanTypes.ExclusiveExclusive);
						spannable.RemoveSpan(downloadableImage);
					}

					if (imageDownloadedCallback != null && spansCount <= 10)
					{
						// The callback receives the same builder this method keeps changing, not a
						// copy.
						Application.SynchronizationContext.Send(_ =>
								imageDownloadedCallback(spannable)
						, null);
					}
				}
				else
				{
					// The token is not passed to the download, so cancellation is only seen after
					// the download returns.
					var downloadedImage = await ImagesDownloader.Instance.DownloadImage(downloadableImage.ImageUri,
										  downloadableImage.MaxImagesWidth, downloadableImage.DesiredWidth, useMemoryCache);

					if (tokenSource.IsCancellationRequested)
					{
						return;
					}

					if (downloadedImage != null)
					{
						var start = spannable.GetSpanStart(downloadableImage);
						var end = spannable.GetSpanEnd(downloadableImage);

						if (start >= 0 && end > start)
						{
							var imageSpan = new HtmlImageSpan(downloadableImage.MaxImagesWidth, downloadableImage.DesiredWidth);
							imageSpan.SetBitmap(downloadedImage, downloadableImage.ImageUri);

							spannable.SetSpan(imageSpan, start, end, SpanTypes.ExclusiveExclusive);
							spannable.RemoveSpan(downloadableImage);
						}

						if (imageDownloadedCallback != null && spansCount <= 10)
						{
							Application.SynchronizationContext.Send(_ =>
									imageDownloadedCallback(spannable)
							, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Does the same two passes as DownloadImages, but only for spans overlapping the first
		/// prevMaxLength characters. It does nothing without a callback, and a failure on one video
		/// is swallowed before the next is tried. ConfigureAwait(false) lets continuations run off
		/// the UI thread, which is why the callback goes through the synchronization context. The
		/// memory cache is never used, and a bitmap that arrives after cancellation is recycled
		/// instead of placed.
		/// </summary>
		public static async System.Threading.Tasks.Task DownloadForPreview(SpannableStringBuilder spannable,
			System.Threading.CancellationToken token, Action<ISpannable> imageDownloadedCallback, int prevMaxLength = 192)
		{
			if (spannable == null) return;

			if (imageDownloadedCallback == null) return;

			var spanLength = spannable.Length();

			// Clamps the range to the text: a text of 100 characters uses 100, and a text of 500
			// uses 192.
			var previewMaxLength = spanLength >= prevMaxLength ? prevMaxLength : spanLength;

			// GetSpans returns spans that overlap the range, so a span starting before the limit
			// is included even if it ends past it.
			var videoSpans = spannable.GetSpans(0, previewMaxLength, Java.Lang.Class.FromType(typeof(HtmlToSpannedConverter.VideoSpan)));
			foreach (var videoSpan in videoSpans.ToList())
			{
				if (token.IsCancellationRequested) return;

				var downloadableVideoInfo = (HtmlToSpannedConverter.VideoSpan)videoSpan;

				var videoSpanPos = spannable.GetSpanStart(downloadableVideoInfo);

				// Any exception from the request, the JSON parsing or a missing key is caught, and
				// the loop moves on to the next video.
				try
				{
					var res = await HttpUtils.DownloadContent(downloadableVideoInfo.JsonUri, token, null).ConfigureAwait(false);

					if (token.IsCancellationRequested) return;

					if (res.ResponseStatusCode == System.Net.HttpStatusCode.OK)
					{
						spannable.RemoveSpan(downloadableVideoInfo);
						var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(res.Content);
						// Unlike DownloadImages, a JSON body of null ends the whole method,
						// skipping the remaining videos and every image.
						if (dict == null)
							return;

						if (token.IsCancellationRequested) return;

						var imgUrl = downloadableVideoInfo.ImgUrl;
						string title = null;
						string videoUrl = null;
						switch (downloadableVideoInfo.VideoToProcess)
						{
							case HtmlToSpannedConverter.VideoType.Coub:
								imgUrl = dict["thumbnail_url"];
								title = dict["title"];
								videoUrl = dict["url"];
								break;
							case HtmlToSpannedConverter.VideoType.Youtube:
								title = dict["title"];
								videoUrl = $"http://www.youtube.com/watch?v={downloadableVideoInfo.VideoId}";
								break;
							case HtmlToSpannedConverter.VideoType.Vimeo:
								title = dict["title"];
								imgUrl = dict["thumbnail_url"];
								videoUrl = "https://vimeo.com/" + dict["uri"];
								break;
						}

						var sb = new SpannableStringBuilder();
						sb.Append(title + "\n");
						sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, sb.Length(), SpanTypes.ExclusiveExclusive);

						var imgSpanBeginPos = sb.Length();
						sb.Append(" ");
						var imgSpanEndPos = sb.Length();

						var spanImage = new DownloadableImage(new Uri(imgUrl), (int)downloadableVideoInfo.MaxImagesWidth, -1);
						sb.SetSpan(spanImage, imgSpanBeginPos, imgSpanEndPos, SpanTypes.InclusiveExclusive);

						if (videoUrl != null)
						{
							var span = new URLSpan(videoUrl);
							sb.SetSpan(span, 0, sb.Length(), SpanTypes.ExclusiveExclusive);
						}

						spannable.Insert(videoSpanPos, sb);
					}
				}
				catch
				{

				}
			}

			// The range still uses the limit computed before the video blocks were inserted, even
			// though those insertions shift the text.
			var imageSpans = spannable.GetSpans(0, previewMaxLength, Java.Lang.Class.FromType(typeof(DownloadableImage)));

			var spansCount = imageSpans.Length;

			// After cancellation the cache lookup is skipped, so the else branch still downloads.
			// The bitmap it gets is recycled before the method returns.
			foreach (var span in imageSpans)
			{
				var downloadableImage = (DownloadableImage)span;

				Bitmap bm = null;

				if (!token.IsCancellationRequested)
				{
					bm = await ImagesDownloader.Instance.TryGetImageFromCache(downloadableImage.ImageUri,
								downloadableImage.MaxImagesWidth, downloadableImage.DesiredWidth, token, false).ConfigureAwait(false);
				}

				if (bm != null)
				{
					if (token.IsCancellationRequested)
					{
						// The bitmap is not yet held by any span, so it is recycled and disposed
						// here to free its native memory.
						bm.Recycle();
						bm.Dispose();
						return;
					}

					var start = spannable.GetSpanStart(downloadableImage);
					var end = spannable.GetSpanEnd(downloadableImage);

					if (start >= 0 && end > start)
					{
						var imageSpan = new HtmlImageSpan(downloadableImage.MaxImagesWidth, downloadableImage.DesiredWidth);
						imageSpan.SetBitmap(bm, downloadableImage.ImageUri);

						spannable.SetSpan(imageSpan, start, end, SpanTypes.ExclusiveExclusive);
						spannable.RemoveSpan(downloadableImage);
					}

					if (imageDownloadedCallback != null && spansCount <= 10)
					{
						// Send waits for the UI thread, so the spans are not changed while it reads
						// them.
						Application.SynchronizationContext.Send(_ =>
							imageDownloadedCallback(spannable)
						, null);
					}
				}
				else
				{
					bm = await ImagesDownloader.Instance.DownloadImage(downloadableImage.ImageUri,
							downloadableImage.MaxImagesWidth, downloadableImage.DesiredWidth, false).ConfigureAwait(false);

					if (bm != null)
					{
						if (token.IsCancellationRequested)
						{
							bm.Recycle();
							bm.Dispose();
							return;
						}

						var start = spannable.GetSpanStart(downloadableImage);
						var end = spannable.GetSpanEnd(downloadableImage);

						if (start >= 0 && end > start)
						{
							var imageSpan = new HtmlImageSpan(downloadableImage.MaxImagesWidth, downloadableImage.DesiredWidth);
							imageSpan.SetBitmap(bm, downloadableImage.ImageUri);

							spannable.SetSpan(imageSpan, start, end, SpanTypes.ExclusiveExclusive);
							spannable.RemoveSpan(downloadableImage);
						}

						if (imageDownloadedCallback != null && spansCount <= 10)
						{
							Application.SynchronizationContext.Send(_ =>
								imageDownloadedCallback(spannable)
							, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Placeholder span that draws an empty BitmapDrawable. It carries the image URI and both
		/// widths until a download pass replaces it with an HtmlImageSpan. Its drawable has zero
		/// size unless SetSize is called, as CleanupImages does.
		/// </summary>
		private class DownloadableImage : DynamicDrawableSpan
		{
			private readonly Uri _imageUri;
			private readonly int _maxImagesWidth;
			private readonly int _desiredWidth;

			private readonly Drawable _emptyDrawable = new BitmapDrawable();

			public DownloadableImage(Uri imageUri, int maxImagesWidth, int desiredWidth)
			{
				_imageUri = imageUri;
				_maxImagesWidth = maxImagesWidth;
				_desiredWidth = desiredWidth;
			}

			public void SetSize(int width, int height)
			{
				// Zero or negative sizes are clamped to 0, so the bounds are never negative.
				_emptyDrawable.SetBounds(0, 0, width > 0 ? width : 0, height > 0 ? height : 0);
			}

			public Uri ImageUri
			{
				get { return _imageUri; }
			}

			public int MaxImagesWidth
			{
				get { return _maxImagesWidth; }
			}

			public int DesiredWidth
			{
				get { return _desiredWidth; }
			}

			public override Drawable Drawable
			{
				get { return _emptyDrawable; }
			}
		}

		private partial class HtmlToSpannedConverter
		{
			/// <summary>
			/// The builder is created here, owned by this converter and handed out by Convert. The
			/// image budget is copied into a field that parsing decrements.
			/// </summary>
			public HtmlToSpannedConverter(HtmlDocument htmlDocument, double imagesDesiredWidth,
				bool parseImages, string host, int maxImagesNumber)
			{
				_htmlDocument = htmlDocument;
				_imagesDesiredWidth = imagesDesiredWidth;
				_parseImages = parseImages;
				_maxImagesToShow = maxImagesNumber;
				_contentHostName = host;
				_spannableStringBuilder = new SpannableStringBuilder();
			}

			/// <summary>
			/// Parses the top-level nodes into the shared builder, moves a trailing image onto its
			/// own line, then trims the paragraph spans. Every call appends to the same builder, so
			/// it is meant to be called once per instance.
			/// </summary>
			public SpannableStringBuilder Convert()
			{
				if (_htmlDocument.DocumentNode == null) return _spannableStringBuilder;

				foreach (var node in _htmlDocument.DocumentNode.ChildNodes)
				{
					ParseNode(node);
				}

				// Applies only when _lastParsedNode, the last node recorded while parsing, is an
				// img.
				if (_lastParsedNode != null && _lastParsedNode.Name == "img")
				{
					var imageSpans = _spannableStringBuilder.GetSpans(0, _spannableStringBuilder.Length(), Java.Lang.Class.FromType(typeof(DownloadableImage)));
					JavaObject img = imageSpans.LastOrDefault();
					int imageStart;
					// Example: "abc" followed by the image's preceding space gives "abc  " with
					// the image at index 4. Inserting "\n" at 3 yields "abc\n  " with the image at
					// 5, and the appended "\n" closes its line.
					if (img != null &&
						(imageStart = _spannableStringBuilder.GetSpanStart(img)) > 0 &&
						_spannableStringBuilder.CharAt(imageStart - 1) == ' ')
					{
						_spannableStringBuilder.Replace(imageStart - 1, imageStart - 1, "\n");
						_spannableStringBuilder.Append("\n");
					}
				}

				// A paragraph span ending in a blank line is shortened by one character, and a
				// span left empty is removed. Example: a span over "quote\n\n" at 0..7 becomes
				// 0..6.
				Java.Lang.Object[] paragraphSpans = _spannableStringBuilder.GetSpans(0, _spannableStringBuilder.Length(),
					Java.Lang.Class.FromType(typeof(IParagraphStyle)));
				for (int i = 0; i < paragraphSpans.Length; i++)
				{
					int where = _spannableStringBuilder.GetSpanStart(paragraphSpans[i]);
					int end = _spannableStringBuilder.GetSpanEnd(paragraphSpans[i]);
					if (where >= 0 && end >= 0 && end >= where)
					{
						if (end - 2 >= 0 && _spannableStringBuilder.CharAt(end - 1) == '\n' &&
							_spannableStringBuilder.CharAt(end - 2) == '\n')
						{
							end--;
						}
						if (end == where)
						{
							_spannableStringBuilder.RemoveSpan(paragraphSpans[i]);
						}
						else
						{
							_spannableStringBuilder.SetSpan(paragraphSpans[i], where, end, SpanTypes.Paragraph);
						}
					}
				}

				return _spannableStringBuilder;
			}

			/// <summary>
			/// Reads the title and thumbnail attributes, so both must be present. One unit of the
			/// image budget is spent even when images are disabled; in that case only the bold
			/// title and a blank line are written.
			/// </summary>
			void ParseVkVideo(HtmlNode node)
			{
				if (_maxImagesToShow <= 0) return;
				_maxImagesToShow--;

				var sb = new SpannableStringBuilder();
				sb.Append(node.Attributes["title"].Value + "\n");
				sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, sb.Length(), SpanTypes.ExclusiveExclusive);

				if (!_parseImages)
				{
					sb.Append("\n");
					_spannableStringBuilder.Append(sb);
					return;
				}

				var imgSpanBeginPos = sb.Length();
				sb.Append(" ");
				var imgSpanEndPos = sb.Length();

				var spanImage = new DownloadableImage(new Uri(node.Attributes["thumbnail"].Value), (int)_imagesDesiredWidth, -1);
				sb.SetSpan(spanImage, imgSpanBeginPos, imgSpanEndPos, SpanTypes.InclusiveExclusive);

				sb.Append("\n");

				_spannableStringBuilder.Append(sb);
			}

			/// <summary>
			/// Only script text starting with "_uVideoPlayer", compared case-insensitively,
			/// produces output; every other script is skipped.
			/// </summary>
			void ParseScript(HtmlNode node)
			{
				if (node.InnerText.StartsWith("_uVideoPlayer", StringComparison.OrdinalIgnoreCase))
				{
					ParseUcozVideo(node);
				}
			}


			/// <summary>
			/// An iframe without src, or with a source from an unrecognised host, adds nothing.
			/// </summary>
			void ParseIframe(HtmlNode node)
			{
				if (node.Attributes["src"] != null)
				{
					var src = node.Attributes["src"].Value;

					VideoType detectedVideoType = TryDetectVideoUrl(src);
					TryGetVideoControl(src, detectedVideoType);
				}
			}

			/// <summary>
			/// An anchor without href writes nothing. When its children produced output, that
			/// output stands in for the anchor's text and carries its link.
			/// </summary>
			void ParseAnchor(HtmlNode anchorNode)
			{
				if (anchorNode == null || anchorNode.Attributes["href"] == null) return;

				var childrenStart = -1;
				if (anchorNode.HasChildNodes)
				{
					var length = _spannableStringBuilder.Length();
					ParseChildNodes(anchorNode.ChildNodes);
					// Comparing lengths is how the method learns whether the children appended
					// anything.
					if (_spannableStringBuilder.Length() > length)
					{
						childrenStart = length;
					}
				}

				var href = anchorNode.Attributes["href"].Value;
				if (href.StartsWith("//"))
				{
					href = $"http:{href}";

				}
				else if (!href.StartsWith("http"))
				{
					if (href.StartsWith("/"))
					{
						href = $"http://{_contentHostName}{href}";
					}
					else
					{
						href = $"http://{_contentHostName}/{href}";
					}
				}

				// An href that is still not an absolute URI adds no link. Anything the children
				// already appended stays, without a link.
				if (!Uri.IsWellFormedUriString(href, UriKind.Absolute)) return;

				if (childrenStart >= 0)
				{
					_spannableStringBuilder.SetSpan(new URLSpan(href), childrenStart, _spannableStringBuilder.Length(), SpanTypes.ExclusiveExclusive);
					return;
				}

				// Decodes entities from the anchor's text. If that text is blank, the URL itself
				// is shown.
				var description = System.Net.WebUtility.HtmlDecode(anchorNode.InnerText);
				if (string.IsNullOrWhiteSpace(description))
				{
					description = href;
				}

				var start = _spannableStringBuilder.Length();
				_spannableStringBuilder.Append(description);
				var end = _spannableStringBuilder.Length();

				if (start < 0 || end < 0)
					return;

				_spannableStringBuilder.SetSpan(new URLSpan(href), start, end, SpanTypes.ExclusiveExclusive);
			}

			/// <summary>
			/// The divs bbQuoteBlock, bbCodeBlock and uSpoilerText become a quote bar over a tinted
			/// background. A dp-highlighter div holding an ol with class dp-c is skipped entirely,
			/// children included. Any other node has its children parsed and is then ended with a
			/// newline.
			/// </summary>
			void ParseDiv(HtmlNode node)
			{
				if (node.Name == "div" && node.Attributes["class"] != null)
				{
					switch (node.Attributes["class"].Value)
					{
						case "bbQuoteBlock":
							{
								HandleP();
								Start(new Blockquote());
								Start(new ColoredBackground());
								// The background marker is closed before the quote marker. Each
								// End closes the last marker of its own type, so nested quotes
								// close the innermost one first.
								ParseChildNodes(node.ChildNodes);
								End(typeof(ColoredBackground),
									new ColoredBackgroundSpan(new Color((int)Constants.QuoteSpanColor.R,
										(int)Constants.QuoteSpanColor.G,
										(int)
										Constants.QuoteSpanColor.B, 40)));
								End(typeof(Blockquote),
									new CustomQuoteSpan(Constants.QuoteSpanColor, 8));
								return;
							}
						case "bbCodeBlock":
							{
								HandleP();
								Start(new Blockquote());
								Start(new ColoredBackground());
								ParseChildNodes(node.ChildNodes);
								End(typeof(ColoredBackground),
									new ColoredBackgroundSpan(new Color((int)Constants.QuoteSpanColor.R,
										(int)Constants.QuoteSpanColor.G,
										(int)
										Constants.QuoteSpanColor.B, 40)));
								End(typeof(Blockquote),
									new CustomQuoteSpan(Constants.QuoteSpanColor, 8));
								return;
							}
						case "uSpoilerText":
							{
								HandleP();
								Start(new Blockquote());
								Start(new ColoredBackground());
								ParseChildNodes(node.ChildNodes);
								End(typeof(ColoredBackground),
									new ColoredBackgroundSpan(new Color((int)Constants.QuoteSpanColor.R,
										(int)Constants.QuoteSpanColor.G,
										(int)
										Constants.QuoteSpanColor.B, 40)));
								End(typeof(Blockquote),
									new CustomQuoteSpan(Constants.QuoteSpanColor, 8));
								return;
							}
						case "dp-highlighter":
							{
								if (node.Descendants("ol").FirstOrDefault(x => x.Attributes["class"] != null && x.Attributes["class"].Value == "dp-c") != null)
									return;
								break;
							}
					}
				}

				ParseChildNodes(node.ChildNodes);
				HandleP();
			}

			/// <summary>
			/// Applies header size and bold from the last Header marker up to the current end,
			/// excluding trailing newlines. Level indexes HeaderSizes directly, so it must lie
			/// between 0 and 5.
			/// </summary>
			private void EndHeader()
			{
				int where = _spannableStringBuilder.Length();

				JavaObject obj = GetLast(_spannableStringBuilder, typeof(Header));
				int start = _spannableStringBuilder.GetSpanStart(obj);
				_spannableStringBuilder.RemoveSpan(obj);

				// Example: "Title\n\n" with the marker at 0 moves where from 7 back to 5, so the
				// styling covers only "Title".
				for (; where > start && _spannableStringBuilder.CharAt(where - 1) == '\n'; where--)
				{
				}
				if (start != where && where > start)
				{
					Header h = (Header)obj;

					_spannableStringBuilder.SetSpan(new RelativeSizeSpan(HeaderSizes[h.Level]), start, where,
						SpanTypes.ExclusiveExclusive);
					_spannableStringBuilder.SetSpan(new StyleSpan(TypefaceStyle.Bold), start, where,
						SpanTypes.ExclusiveExclusive);
				}
			}

			/// <summary>
			/// Does nothing when images are off, the budget is spent or src is missing. The URL is
			/// resolved the same way as in ParseAnchor. The budget drops only for a well-formed
			/// URL. A width from the style attribute overrides the width attribute.
			/// </summary>
			void StartImg(HtmlNode imageNode)
			{
				if (!_parseImages) return;
				if (_maxImagesToShow <= 0) return;
				if (imageNode == null || imageNode.Attributes["src"] == null)
					return;

				var imageUrl = imageNode.Attributes["src"].Value;
				if (imageUrl.StartsWith("//"))
				{
					imageUrl = $"http:{imageUrl}";

				}
				else if (!imageUrl.StartsWith("http"))
				{
					if (imageUrl.StartsWith("/"))
					{
						imageUrl = $"http://{_contentHostName}{imageUrl}";
					}
					else
					{
						imageUrl = $"http://{_contentHostName}/{imageUrl}";
					}
				}

				if (!Uri.IsWellFormedUriString(imageUrl, UriKind.Absolute)) return;

				_maxImagesToShow--;

				int desiredImageWidth = -1;

				if (imageNode.Attributes["width"] != null)
				{
					desiredImageWidth = imageNode.Attributes["width"].Value.GetLeadingInt();
				}
				bool containsFloatStyle = false;
				if (imageNode.Attributes["style"] != null)
				{
					var styles = imageNode.Attributes["style"].Value.Split(';');
					foreach (var style in styles)
					{
						// Only "name:value" pairs with exactly one colon count, so "width:300px"
						// is read and a value that itself contains a colon is ignored.
						var styleArr = style.Split(':');
						if (styleArr.Length == 2)
						{
							switch (styleArr[0].Trim().ToLowerInvariant())
							{
								case "width":
									desiredImageWidth = styleArr[1].Trim().GetLeadingInt();
									break;
								case "float":
									{
										containsFloatStyle = true;
										break;
									}
							}
						}
					}
				}

				var imageBeginPos = _spannableStringBuilder.Length();
				_spannableStringBuilder.Append(" ");
				var imageEndPos = _spannableStringBuilder.Length();

				// An align attribute or a float style puts a newline after the image, so the
				// following text starts on a new line.
				if (imageNode.Attributes["align"] != null || containsFloatStyle)
				{
					_spannableStringBuilder.Append('\n');
				}

				// The limit comes from the converter and the desired width from the markup, or -1
				// when the markup gave none.
				var downloadableImage = new DownloadableImage(new Uri(imageUrl), (int)_imagesDesiredWidth, desiredImageWidth);

				_spannableStringBuilder.SetSpan(downloadableImage, imageBeginPos, imageEndPos, SpanTypes.InclusiveExclusive);
			}

			/// <summary>
			/// Checks the hosts in order and returns the first match. A URL that matches none gives
			/// None.
			/// </summary>
			VideoType TryDetectVideoUrl(string source)
			{
				VideoType foundType = VideoType.None;

				if (source.Contains("//youtube.com/") || source.Contains("//www.youtube.com/") || source.Contains("//youtu.be"))
				{
					foundType = VideoType.Youtube;
				}
				else if (source.Contains("//coub.com/"))
				{
					foundType = VideoType.Coub;
				}
				else if (source.Contains("//player.vimeo.com"))
				{
					foundType = VideoType.Vimeo;
				}

				return foundType;
			}

			/// <summary>
			/// Appends a VideoSpan placeholder and returns true only when a JSON URI could be
			/// built. A YouTube URL whose id the regex cannot find consumes no budget and adds
			/// nothing.
			/// </summary>
			bool TryGetVideoControl(string src, VideoType videoType)
			{
				if (!_parseImages) return false;
				if (_maxImagesToShow <= 0) return false;

				switch (videoType)
				{
					case VideoType.None:
						return false;
				}

				Uri jsonUri = null;
				string youtubeVideoId = null;

				if (src.StartsWith("//"))
				{
					src = "http:" + src;
				}

				switch (videoType)
				{
					case VideoType.Coub:
						jsonUri = new Uri("http://coub.com/api/oembed.json?url=" + src);
						break;
					case VideoType.Youtube:
						// Takes the id that follows "v=", "i=", "v/", "embed/" or "youtu.be/", up
						// to &, ? or a newline. Example: ".../embed/abc123?rel=0" gives "abc123".
						var regex = new Regex(@"(?<=(?:v|i)=)[^&\?\n]+|(?<=(?:v|i)\/)[^&\?\n]+|(?<=embed\/)[^&\?\n]+|(?<=\u200C\u200B(?:v|i)=)[^&\?\n]+|(?<=youtu.be\/)[^&\?\n]+");
						var match = regex.Match(src);
						if (match.Success)
						{
							youtubeVideoId = match.Groups[0].Value;
							jsonUri = new Uri("http://www.youtube.com/oembed?url=http%3A//www.youtube.com/watch?v=" + youtubeVideoId + "&format=json");
						}
						break;
					case VideoType.Vimeo:
						jsonUri = new Uri("https://vimeo.com/api/oembed.json?url=" + src);
						break;
				}

				if (jsonUri == null) return false;

				_maxImagesToShow--;

				// Only YouTube gets a thumbnail at parse time; the other types receive theirs from
				// the JSON response in the download pass.
				var imgUrl = string.Empty;

				if (youtubeVideoId != null)
				{
					imgUrl = $"http://img.youtube.com/vi/{youtubeVideoId}/0.jpg";
				}

				var imgSpanBeginPos = _spannableStringBuilder.Length();
				_spannableStringBuilder.Append(" ");
				var imgSpanEndPos = _spannableStringBuilder.Length();

				var videoSpan = new VideoSpan(imgUrl, jsonUri, _imagesDesiredWidth, videoType, youtubeVideoId);
				_spannableStringBuilder.SetSpan(videoSpan, imgSpanBeginPos, imgSpanEndPos, SpanTypes.InclusiveExclusive);

				// The newline ends the line, so the video block inserted later sits on its own
				// line.
				_spannableStringBuilder.Append('\n');

				return true;
			}

			private void ParseChildNodes(HtmlNodeCollection childNodes)
			{
				foreach (var child in childNodes)
				{
					ParseNode(child);
				}
			}

			/// <summary>
			/// The JSON is taken from the first '{' to the last '}', so nested objects stay whole.
			/// A parse failure is not caught here.
			/// </summary>
			void ParseUcozVideo(HtmlNode node)
			{
				string innerText = node.InnerText;
				int begin = innerText.IndexOf('{');
				int end = innerText.LastIndexOf('}');
				if (begin != -1 && end != -1)
				{
					var obj = Newtonsoft.Json.Linq.JObject.Parse(System.Net.WebUtility.HtmlDecode(innerText.Substring(begin, end - begin + 1)));

					if (obj["url"] == null)
						return;

					var src = obj["url"].ToString();

					VideoType detectedVideoType = TryDetectVideoUrl(src);
					TryGetVideoControl(src, detectedVideoType);
				}
			}

			/// <summary>
			/// Returns the last span of the given type in GetSpans order, or null when there is
			/// none. End and EndHeader rely on this to find the most recent open marker.
			/// </summary>
			static JavaObject GetLast(ISpanned text, Type kind)
			{
				JavaObject[] objs = text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(kind));

				if (objs.Length == 0)
				{
					return null;
				}
				return objs[objs.Length - 1];
			}

			/// <summary>
			/// Closes an element by replacing its marker with repl over the range from the marker's
			/// start to the current end. An empty range, or a marker that was not found, drops the
			/// marker without adding repl.
			/// </summary>
			void End(Type type, JavaObject repl)
			{
				int where = _spannableStringBuilder.Length();
				JavaObject obj = GetLast(_spannableStringBuilder, type);
				int start = _spannableStringBuilder.GetSpanStart(obj);

				_spannableStringBuilder.RemoveSpan(obj);

				if (start != where && start >= 0 && where >= start)
				{
					_spannableStringBuilder.SetSpan(repl, start, where, SpanTypes.ExclusiveExclusive);
				}
			}

			/// <summary>
			/// MarkMark keeps the zero-length marker at this position while text is appended after
			/// it, so End can still read where the element began.
			/// </summary>
			void Start(JavaObject mark)
			{
				int len = _spannableStringBuilder.Length();

				_spannableStringBuilder.SetSpan(mark, len, len, SpanTypes.MarkMark);
			}

			static readonly float[] HeaderSizes = { 1.5f, 1.4f, 1.3f, 1.2f, 1.1f, 1f };

			/// <summary>
			/// Ends the current line with at most one newline and never adds one to empty output.
			/// For example, "a" becomes "a\n", while "a\n" stays unchanged.
			/// </summary>
			private void HandleP()
			{
				int len = _spannableStringBuilder.Length();

				if (len >= 1 && _spannableStringBuilder.CharAt(len - 1) == '\n')
				{
					return;
				}

				if (len != 0 && _spannableStringBuilder.CharAt(len - 1) != '\n')
				{
					_spannableStringBuilder.Append("\n");
				}
			}

			/// <summary>
			/// Appends a newline unless the output is empty or already ends with one, so repeated
			/// breaks do not stack blank lines.
			/// </summary>
			void HandleBr()
			{
				int len = _spannableStringBuilder.Length();

				if (len != 0 && _spannableStringBuilder.CharAt(len - 1) != '\n')
				{
					_spannableStringBuilder.Append("\n");
				}
			}

			#region Nested classes

			/// <summary>
			/// Empty marker types: only the type matters, because End finds the open marker by
			/// type.
			/// </summary>
			private class Bold : JavaObject { }

			private class Italic : JavaObject { }

			private class Underline : JavaObject { }

			private class Big : JavaObject{}

			private class Small : JavaObject { }

			private class Monospace : JavaObject { }

			private class Blockquote : JavaObject { }

			private class Super : JavaObject { }

			private class Sub : JavaObject { }

			public class ColoredBackground : JavaObject { }

			/// <summary>
			/// A marker that stores a color alongside the open element.
			/// </summary>
			private class BackgroundColor : JavaObject
			{
				public Color Color { get; private set; }

				public BackgroundColor(Color color)
				{
					Color = color;
				}
			}

			private class Font
			{
				public Font(Java.Lang.String color, Java.Lang.String face)
				{
					mColor = color;
					mFace = face;
				}

				public Java.Lang.String mColor;

				public Java.Lang.String mFace;
			}

			/// <summary>
			/// Marker for an open header; EndHeader uses Level as the index into HeaderSizes.
			/// </summary>
			private class Header : JavaObject
			{
				public Header(int level)
				{
					_level = level;
				}

				internal int Level
				{
					get { return _level; }
				}

				private readonly int _level;
			}

			public enum VideoType
			{
				Youtube,
				Coub,
				Dailymotion,
				Vimeo,
				None = int.MaxValue
			}

			/// <summary>
			/// Placeholder marker carrying what the download passes need: the oEmbed JSON URI, a
			/// thumbnail URL (set at parse time only for YouTube), the width limit, the video type
			/// and the YouTube id.
			/// </summary>
			public class VideoSpan : JavaObject
			{
				public string ImgUrl { get; private set; }
				public Uri JsonUri { get; private set; }
				public double MaxImagesWidth { get; private set; }
				public VideoType VideoToProcess { get; private set; }
				public string VideoId { get; private set; }

				public VideoSpan(string imgUrl, Uri jsonUri, double maxImagesWidth, VideoType videoToProcess, string videoId = null)
				{
					ImgUrl = imgUrl;
					JsonUri = jsonUri;
					MaxImagesWidth = maxImagesWidth;
					VideoToProcess = videoToProcess;
					VideoId = videoId;
				}
			}

			#endregion

			private readonly HtmlDocument _htmlDocument;
			private readonly double _imagesDesiredWidth;
			private readonly bool _parseImages;
			/// <summary>
			/// Remaining budget for images and video placeholders, decremented as they are appended
			/// and shared by every parse method.
			/// </summary>
			private int _maxImagesToShow;
			private readonly string _contentHostName;
			private readonly SpannableStringBuilder _spannableStringBuilder;
			/// <summary>
			/// Read by Convert after parsing to decide whether the output ends with an image.
			/// </summary>
			private HtmlNode _lastParsedNode;
		}
	}
}
