/*
 * Shows a static map image in a WinForms control and draws its own markers, drag panning and zoom
 * preview on top of it. Every property setter, pan and zoom goes through GetGoogleMap. That method
 * clamps the request, builds a signed URL with CreateURL and downloads the image on a worker
 * thread through GetMapTile while the UI thread keeps pumping messages. It keeps the new center,
 * zoom and size only when a bitmap was obtained. Markers live in a list plus a
 * UniqueID-to-position dictionary that must stay in step. Wheel and Ctrl+/- steps collect in
 * zoomDelta, are previewed by scaling the current bitmap, and are committed by a one-second timer.
 * The first instance loads the static drawing resources that all instances share.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Threading;

using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Draws a downloaded map bitmap centred in the client area with client-drawn markers over it,
	/// and turns mouse and keyboard input into new map requests.
	/// </summary>
	public class GoogleMap : Control
	{
		/// <summary>
		/// Canvas at the current MapSize holding the last downloaded image. Null means no map, and
		/// OnPaint then shows either the loading panel or the lastError text.
		/// </summary>
		private Bitmap map = null;
		/// <summary>
		/// An empty key means no request is ever made. A key starting with "gme-" is sent as the
		/// client parameter, any other key as the key parameter.
		/// </summary>
		private string googleKey = "";
		private string googleSigningSecret = "";
		/// <summary>
		/// Starting center. With a key set it is only replaced once a fetch produces a map or the
		/// control is hidden.
		/// </summary>
		private Coordinates centerCoords = new Coordinates(33.809819, -117.918965);
		/// <summary>
		/// Kept within 1..19 by GetGoogleMap. The getter keeps returning the old value until a new
		/// fetch succeeds.
		/// </summary>
		private int zoom = 16;
		private bool sensor = true;
		/// <summary>
		/// Requested image size. GetGoogleMap clamps each side to 50..2048 pixels.
		/// </summary>
		private Size mapSize = new Size(640, 640);
		private GoogleMapTypes mapType = GoogleMapTypes.Roadmap;
		private GoogleMapFormats format = GoogleMapFormats.Auto;
		/// <summary>
		/// Text source for the "Map Unavailable" message. It is cleared when a tile fetch starts
		/// and after each successful paint.
		/// </summary>
		private Exception lastError = null;
		/// <summary>
		/// Markers in insertion order. Later entries are drawn after earlier ones, and HitTest
		/// scans them from the end.
		/// </summary>
		private List<GoogleMapMarker> markers = new List<GoogleMapMarker>();
		/// <summary>
		/// Maps each UniqueID to its position in markers, so it must be rebuilt whenever positions
		/// shift.
		/// </summary>
		private Dictionary<String, int> markerIndex = new Dictionary<String, int>();
		/// <summary>
		/// Marker under the mouse pointer. It is drawn last, with the highlight and its small
		/// label.
		/// </summary>
		private GoogleMapMarker selectedMarker = null;
		/// <summary>
		/// When true, markers are sent in the URL and drawn by the server, and OnPaint skips its
		/// own marker drawing.
		/// </summary>
		private bool useGoogleMarkers = false;
		/// <summary>
		/// Point.Empty here doubles as "no drag in progress", so every drag test compares against
		/// it.
		/// </summary>
		private Point dragStart = Point.Empty;
		private Point dragOffset = Point.Empty;
		private System.Windows.Forms.Timer zoomAcceptTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Zoom steps requested by wheel or keys but not yet fetched; positive zooms in. OnPaint
		/// previews them by scaling the current bitmap.
		/// </summary>
		private int zoomDelta = 0;
		/// <summary>
		/// Set for the whole time a fetch is running. It blocks a second fetch and stops mouse and
		/// wheel handlers while DoEvents is pumping messages.
		/// </summary>
		private bool loadingMap = false;
		/// <summary>
		/// Frame index into animationFrames; DrawLoadingPanel moves it forward one step per paint
		/// and wraps it at the array length.
		/// </summary>
		private byte animationFrame;

		private static StringFormat centerFormat = null;
		private static StringFormat leftCenterFormat = null;
		/// <summary>
		/// Twenty alpha levels: entry i scales alpha by i/20, so transparency[15] draws at 0.75
		/// opacity.
		/// </summary>
		private static ImageAttributes[] transparency = null;
		private static Bitmap centerCrossHairs = null;
		private static Bitmap overDot = null;
		private static Cursor dragCursor = null;
		private static Bitmap[] animationFrames = null;
		private static Bitmap animationBack = null;
		private ContextMenuStrip contextMenu = null;

		public static Bitmap CenterCrossHairs
		{
			get { return centerCrossHairs; }
		}

		public event EventHandler MapChanged;

		public event MarkerClickedHandler MarkerClicked;

		/// <summary>
		/// Only the first instance finds centerFormat null and loads the shared statics.
		/// DrawMarkerDot, being static, needs those resources, so at least one control must be
		/// built before it is called.
		/// </summary>
		public GoogleMap()
		{
			if (centerFormat == null)
			{
				centerFormat = new StringFormat();
				centerFormat.Alignment = StringAlignment.Center;
				centerFormat.LineAlignment = StringAlignment.Center;
				leftCenterFormat = new StringFormat();
				centerFormat.LineAlignment = StringAlignment.Center;

				centerCrossHairs = (new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Icons.CenterHere.ico")).ToBitmap());
				overDot = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.GPS_overlay_noborder.png"));
				dragCursor = new Cursor(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Icons.DragHand.cur"));

				// Matrix33 is the alpha multiplier of a ColorMatrix. For example, i = 4 gives 4/20
				// = 0.2 opacity.
				transparency = new ImageAttributes[20];
				for (int i = 0; i < 20; i++)
				{
					transparency[i] = new ImageAttributes();
					ColorMatrix cm = new ColorMatrix();
					cm.Matrix33 = (float)i / (float)(20f);
					transparency[i].SetColorMatrix(cm);
				}

				animationFrames = new Bitmap[12];
				for (int i = 0; i < 12; i++)
					animationFrames[i] = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.loadinganimation" + i + ".png"));
				animationBack = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.loadinganimationback.png"));
			}

			// Each control gets its own menu. The item Names "center" and "address" are the keys
			// that ContextMenu_Click and OnMouseUp look up.
			contextMenu = new ContextMenuStrip();
			contextMenu.ImageScalingSize = new Size(24, 24);
			contextMenu.Items.Add("Center Here", centerCrossHairs, ContextMenu_Click).Name = "center";
			contextMenu.Items.Add("Show Address", null, ContextMenu_Click).Name = "address";
			// Double buffering avoids flicker while drag and zoom-preview paints repeat on every
			// mouse move or wheel notch.
			this.DoubleBuffered = true;

			// OnMouseWheel restarts this timer on every notch, so the zoom fetch happens one
			// second after the last notch rather than once per notch.
			zoomAcceptTimer.Interval = 1000;
			zoomAcceptTimer.Tick += new EventHandler(zoomAcceptTimer_Tick);
		}

		/// <summary>
		/// Does nothing when both values are unchanged; otherwise it forces a refetch so the new
		/// credentials are used.
		/// </summary>
		public void SetGoogleKey(string GoogleAPIKey, string GoogleSigningSecret)
		{
			if (this.googleKey == GoogleAPIKey && this.googleSigningSecret == GoogleSigningSecret)
				return;
            
			this.googleKey = GoogleAPIKey;
			this.googleSigningSecret = GoogleSigningSecret;
            
			this.RefreshMap();
		}

		public string GoogleKey
		{
			get { return googleKey; }
		}

		public string GoogleSigningSecret
		{
			get { return googleSigningSecret; }
		}

		/// <summary>
		/// The getter returns the last committed center, not a value that is still being requested.
		/// </summary>
		public Coordinates CenterCoordinates
		{
			get
			{
				return this.centerCoords;
			}
			set
			{
				// Null is ignored. With no key the value is just stored; with a key it only sticks
				// if GetGoogleMap produces a map (or the control is hidden).
				if (value != null)
				{
					if (this.googleKey == null || this.googleKey.Length == 0)
						this.centerCoords = value;
					else
						this.GetGoogleMap(value, this.zoom, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
				}
			}
		}

		public int Zoom
		{
			get
			{
				return this.zoom;
			}
			set
			{
				// Out-of-range values are clamped to 1..19 by GetGoogleMap, so setting 25 ends up
				// at 19.
				this.GetGoogleMap(this.centerCoords, value, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
			}
		}

		public bool IsSensor
		{
			get
			{
				return this.sensor;
			}
			set
			{
				this.GetGoogleMap(this.centerCoords, this.zoom, this.mapSize, value, this.mapType, this.useGoogleMarkers, false);
			}
		}

		public GoogleMapTypes MapType
		{
			get
			{
				return this.mapType;
			}
			set
			{
				this.GetGoogleMap(this.centerCoords, this.zoom, this.mapSize, this.sensor, value, this.useGoogleMarkers, false);
			}
		}

		public GoogleMapFormats MapFormat
		{
			get
			{
				return this.format;
			}
			// Format is not part of GetGoogleMap's "unchanged" test, so a change must force a
			// refetch through RefreshMap.
			set
			{
				if (value != this.format)
				{
					this.format = value;
					this.RefreshMap();
				}
			}
		}

		public bool UseGoogleMarkers
		{
			get
			{
				return this.useGoogleMarkers;
			}
			set
			{
				this.GetGoogleMap(this.centerCoords, this.zoom, this.mapSize, this.sensor, this.mapType, value, false);
			}
		}

        public Size MapSize
        {
            get
            {
                return this.mapSize;
            }
            set
            {
                // An empty size is ignored. Other sizes are clamped, so 3000x10 becomes 2048x50.
                if (!value.IsEmpty)
                    this.GetGoogleMap(this.centerCoords, this.zoom, value, this.sensor, this.mapType, this.useGoogleMarkers, false);
            }
        }
        
		public bool IsLoading
		{
			get
			{
				return loadingMap;
			}
		}

		/// <summary>
		/// GetGoogleMap works on the control and its bitmap, so calls from other threads are
		/// marshalled to the UI thread first. The forced flag bypasses the unchanged-request check.
		/// </summary>
		public void RefreshMap()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new GenericHandler(this.RefreshMap));
				return;
			}

			this.GetGoogleMap(this.centerCoords, this.zoom, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, true);
		}

		/// <summary>
		/// Reverse-geocodes by fetching the JSON reply and taking the first address value by string
		/// search, without parsing the JSON. Returns null if the status is not OK, no address is
		/// found, or anything throws.
		/// </summary>
		public static string GetAddressFromCoordinates(Coordinates Coordinates, string GoogleKey, string GoogleSigningSecret)
		{
			WebRequest req = null;
			WebResponse rsp = null;
			Stream strm = null;
			string result = null;
			StreamReader reader = null;
			string address = null;
			try
			{
				// Only the path and query are signed; the base URL from the GOOGLE_MAPS_URL
				// setting (loopback by default) is prepended afterwards.
				string url = "/maps/api/geocode/json?latlng=" + Coordinates.ToString() + "&oe=utf8&sensor=true" + (GoogleKey.StartsWith("gme-") == true ? "&client=" + GoogleKey : "&key=" + GoogleKey);
				url = Utility.AppSettings.GetSetting<string>("GOOGLE_MAPS_URL", "http://127.0.0.1") + SignURL(url, GoogleSigningSecret);

				req = WebRequest.Create(url);
				rsp = req.GetResponse();
				strm = rsp.GetResponseStream();
				reader = new StreamReader(strm);
				result = reader.ReadToEnd();
                
				// Two spacings of the status field are accepted, with and without a space before
				// the colon.
				if (result.IndexOf("status\" : \"OK\"") >= 0 || result.IndexOf("status\": \"OK\"") >= 0)
				{
					// 12 is the length of address" : " including the opening quote of the value,
					// so i lands on the first character of the value. The second pattern, without
					// the space, is 11 long.
					int i = result.IndexOf("address\" : ");
					if (i >= 0)
						i += 12;
					else
					{
						i = result.IndexOf("address\": ");
						if (i >= 0)
							i += 11;
					}
					if (i >= 0)
					{
						// The value is taken as running to the end of its line. The -2 drops the
						// closing quote and trailing comma: from "1 Main St, Town",\n it keeps 1
						// Main St, Town.
						int j = result.IndexOf("\n", i);
						if (j >= 0)
							address = result.Substring(i, j - i - 2);
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (reader != null)
					reader.Close();
				if (strm != null)
					strm.Close();
				if (rsp != null)
					rsp.Close();
			}
			return address;
		}

		/// <summary>
		/// lat and lng start at 200, outside any valid coordinate, and AddressToCoordinates fills
		/// them in. A null return means the address was not resolved, and then no marker is made.
		/// </summary>
		public static GoogleMapMarker GetMarkerFromAddress(string Address, string MarkerText, string GoogleKey, string SecretSigningKey)
		{
			double lat = 200d;
			double lng = 200d;
			string addr = GoogleMapKeyGetter.AddressToCoordinates(GoogleKey, Address, ref lat, ref lng, SecretSigningKey);
			Coordinates c = new Coordinates(lat, lng);
			if (addr != null && c != null)
			{
				// The split is at the first ", " only. For "1 Main St, Town, ST" the default text
				// is "1 Main St" and the description becomes "1 Main St\r\nTown, ST".
				string[] addrbits = addr.Split(new string[] { ", " }, 2, StringSplitOptions.None);
				string text = MarkerText;
				if (text == null || text.Trim().Length == 0)
				{
					if (addrbits.Length == 2)
					{
						text = addrbits[0].Trim();
					}
					else
					{
						text = addr;
					}
				}
				if (addrbits.Length == 2)
				{
					addr = addrbits[0].Trim() + "\r\n" + addrbits[1];
				}
				// The UniqueID is the coordinate string, so geocoding the same spot twice yields
				// the same ID, and AddMarker then updates the existing marker instead of adding a
				// duplicate.
				return new GoogleMapMarker(c.ToString(), c, text, Color.Green) { Description = addr };
			}

			return null;
		}

		private static string SignURL(string URL, string PrivateKey)
		{
			return GoogleMapKeyGetter.SignGoogleURL(URL, PrivateKey);
		}

		/// <summary>
		/// Builds the static-map request path from the given parameters plus the instance key and
		/// format, then signs it and prefixes the configured base URL. Roadmap adds no maptype
		/// parameter.
		/// </summary>
		private string CreateURL(Coordinates CenterCoordinates, int Zoom, Size MapSize, bool Sensor, GoogleMapTypes MapType, bool UseGoogleMarkers)
		{
			string url = "/maps/api/staticmap?center=" + CenterCoordinates.ToString() +
				"&zoom=" + Zoom.ToString() +
				"&size=" + MapSize.Width.ToString() + "x" + MapSize.Height.ToString() +
				(this.googleKey.StartsWith("gme-") == true ? "&client=" + this.googleKey : "&key=" + this.googleKey) +
				"&sensor=" + (Sensor == true ? "true" : "false");

			switch (MapType)
			{
				case GoogleMapTypes.Satellite:
					url += "&maptype=satellite";
					break;
				case GoogleMapTypes.Terrain:
					url += "&maptype=terrain";
					break;
				case GoogleMapTypes.Hybrid:
					url += "&maptype=hybrid";
					break;
			}

			if (UseGoogleMarkers)
			{
				string markers = "";
				// Labels run from 'a' upward. The loop breaks once n reaches 'z', so at most 25
				// markers (labels a to y) go into the URL.
				char n = 'a';
				foreach (GoogleMapMarker m in this.markers)
				{
					markers += m.Coordinates.ToString() + ",blue" + n + "|";
					n = (char) (Convert.ToByte(n) + 1);
					if (n == 'z') break;
				}
				if (markers.Length > 0)
				{
					markers = markers.TrimEnd("|".ToCharArray());
					url += "&markers=" + markers;
				}
			}

			// Auto asks for png8 on roadmaps and jpg on the photo-based types. GIF adds nothing.
			// JPG, PNG8 and PNG32 become "jpg", "png8" and "png32" through the lowercased enum
			// name.
			switch (this.format)
			{
				case GoogleMapFormats.Auto:
					if (MapType == GoogleMapTypes.Roadmap)
						url += "&format=png8";
					else
						url += "&format=jpg";
					break;
				case GoogleMapFormats.GIF:
					break;
				case GoogleMapFormats.JPGBaseline:
					url += "&format=jpg-baseline";
					break;
				default:
					url += "&format=" + this.format.ToString().ToLower();
					break;
			}

			return Utility.AppSettings.GetSetting<string>("GOOGLE_MAPS_URL", "http://127.0.0.1") + SignURL(url, this.googleSigningSecret);
		}

		/// <summary>
		/// Clamps the request, skips it when nothing changed or a fetch is already running, then
		/// downloads and commits. A request made during a fetch is dropped, not queued. Any
		/// exception clears map and is kept in lastError for OnPaint.
		/// </summary>
		private void GetGoogleMap(Coordinates CenterCoordinates, int Zoom, Size MapSize, bool Sensor, GoogleMapTypes MapType, bool UseGoogleMarkers, bool ForceRetrieve)
		{
			if (Zoom < 1) Zoom = 1;
			if (Zoom > 19) Zoom = 19;

			if (MapSize.Width > 2048)
				MapSize = new Size(2048, MapSize.Height);
			if (MapSize.Height > 2048)
				MapSize = new Size(MapSize.Width, 2048);
			if (MapSize.Width < 50)
				MapSize = new Size(50, MapSize.Height);
			if (MapSize.Height < 50)
				MapSize = new Size(MapSize.Width, 50);

			// When every parameter matches the committed state and no refetch is forced, nothing
			// is fetched and MapChanged is not raised.
			if (!ForceRetrieve && CenterCoordinates.Equals(this.centerCoords) && Zoom == this.zoom && MapSize == this.mapSize && Sensor == this.sensor && MapType == this.mapType && UseGoogleMarkers == this.useGoogleMarkers)
				return;

			if (loadingMap)
				return;

			try
			{
				loadingMap = true;
				this.Invalidate();
				// Update forces the loading panel to paint at once, before the fetch blocks. Off
				// the UI thread the paint and cursor change are skipped.
				if (!this.InvokeRequired)
				{
					this.Update();
					this.Cursor = Cursors.WaitCursor;
				}

				Size sz = MapSize;

				// A hidden control or a missing key gets no download. Hidden controls still commit
				// the parameters below, and OnVisibleChanged fetches later because map is null.
				if (this.Visible && this.googleKey != null && this.googleKey.Length > 0)
				{
                
					if (sz.Width > 2048) sz = new Size(2048, sz.Height);
					if (sz.Height > 2048) sz = new Size(sz.Width, 2048);

					string url = this.CreateURL(CenterCoordinates, Zoom, sz, Sensor, MapType, UseGoogleMarkers);
					Bitmap bmp, mapbit;
					Graphics g;
					// The canvas is reused when the size matches; otherwise the old one is
					// disposed and a DimGray canvas of the new size replaces it.
					if (this.map == null || this.map.Width != MapSize.Width || this.map.Height != MapSize.Height)
					{
						if (this.map != null)
						{
							bmp = this.map;
							this.map = null;
							bmp.Dispose();
							bmp = null;
						}
						bmp = new Bitmap(MapSize.Width, MapSize.Height);
						g = Graphics.FromImage(bmp);
						g.Clear(Color.DimGray);
						g.Dispose();

						this.map = bmp;
					}
					mapbit = GetMapTile(url);
					// The tile is centred on the canvas, so a smaller reply leaves a gray border.
					// If the download failed, GetTileBackground has already nulled map, so the
					// commit below is skipped.
					if (mapbit != null)
					{
						g = Graphics.FromImage(this.map);
						g.Clear(Color.DimGray);
						g.DrawImage(mapbit, new Point((this.map.Width - mapbit.Width) / 2, (this.map.Height - mapbit.Height) / 2));
						g.Dispose();
					}
				}
				else
				{
					this.map = null;
				}

				if (this.map != null || !this.Visible)
				{
					// Worked out before the fields are overwritten. Cached marker pixel positions
					// only change with center, zoom or size, not with type or sensor.
					bool refreshMarkers = (!this.centerCoords.Equals(CenterCoordinates) || this.zoom != Zoom || this.mapSize != MapSize);
					this.centerCoords = CenterCoordinates;
					this.zoom = Zoom;
					this.mapSize = MapSize;
					this.sensor = Sensor;
					this.mapType = MapType;
					this.useGoogleMarkers = UseGoogleMarkers;
					if (refreshMarkers)
						foreach (GoogleMapMarker m in markers)
							m.UpdatePixelLocation();
				}
			}
			catch (Exception err)
			{
				this.map = null;
				this.lastError = err;
			}
			finally
			{
				if (!this.InvokeRequired)
				{
					this.Cursor = Cursors.Default;
				}
				loadingMap = false;
			}

			try
			{
				// Raised after every fetch attempt that got past the guards, failed ones included.
				// Exceptions from handlers are swallowed so they cannot break the fetch sequence.
				this.MapChanged?.Invoke(this, null);
			}
			catch
			{
			}
			this.Invalidate();
		}

        /// <summary>
        /// State shared between GetMapTile on the UI thread and GetTileBackground on the worker
        /// thread. tempTile carries the result back.
        /// </summary>
        System.Threading.Thread getTileThread = null;
        Bitmap tempTile = null;
        WebRequest tileRequest = null;
        /// <summary>
        /// Runs on the worker thread. It decodes the reply into tempTile or, on failure, nulls map
        /// and sets lastError; GetGoogleMap and OnPaint read both after the thread ends.
        /// </summary>
        void GetTileBackground()
        {
            WebResponse rsp = null;
            Stream strm = null;
            try
            {
                rsp = this.tileRequest.GetResponse();
                strm = rsp.GetResponseStream();
                this.tempTile = new Bitmap(strm, false);
            }
            catch (Exception err)
            {
                this.map = null;
                this.lastError = err;
            }
            finally
            {
                if (rsp != null)
                    rsp.Close();
                if (strm != null)
                {
                    strm.Close();
                    strm.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the decoded tile or null. It waits by spinning on the UI thread with DoEvents,
        /// so paints and input keep being processed during the download; this is why the input
        /// handlers check loadingMap.
        /// </summary>
        Bitmap GetMapTile(string GoogleUrl)
        {
            if (this.getTileThread != null)
            {
                // A worker still left from an earlier call is stopped before tempTile and
                // tileRequest are replaced under it.
                this.getTileThread.Abort();
                this.getTileThread = null;
            }
            this.tempTile = null;
            this.tileRequest = WebRequest.Create(GoogleUrl);
            // 15000 ms request timeout, so a stalled server ends the spin loop below with a null
            // tile.
            this.tileRequest.Timeout = 15000;
            this.lastError = null;
            this.getTileThread = new Thread(this.GetTileBackground);
            this.getTileThread.IsBackground = true;
            this.getTileThread.Priority = ThreadPriority.BelowNormal;
            this.getTileThread.Name = "Get Google Map Tile";
            this.getTileThread.Start();
            int ms = Environment.TickCount;
            while (this.getTileThread.IsAlive)
            {
                // Every 80 ms or more, a repaint is requested; each paint of the loading panel
                // moves the spinner one frame, roughly 12 frames a second.
                if (Environment.TickCount - ms > 80)
                {
                    ms = Environment.TickCount;
                    this.Invalidate();
                }
                Application.DoEvents();
            }
            this.getTileThread = null;
            return this.tempTile;
        }

		/// <summary>
		/// An ID already present is routed to UpdateMarker, so the list never holds two markers
		/// with the same ID. After Add, the new marker sits at Count - 1.
		/// </summary>
		public void AddMarker(GoogleMapMarker Marker)
		{
			if (this.markerIndex.ContainsKey(Marker.UniqueID))
			{
				this.UpdateMarker(Marker);
				return;
            }

			this.markers.Add(Marker);
			this.markerIndex.Add(Marker.UniqueID, this.markers.Count - 1);
            Marker.ParentMap = this;
		}

		/// <summary>
		/// Unknown IDs are ignored. The stored instance takes the new parameters, and a repaint
		/// happens only if UpdateParameters reports a change and the marker is on screen.
		/// </summary>
		public void UpdateMarker(GoogleMapMarker Marker)
		{
			if (this.markerIndex.ContainsKey(Marker.uniqueID))
			{
				GoogleMapMarker m = (this.markers[this.markerIndex[Marker.uniqueID]]);
				if (m.UpdateParameters(Marker) == true && m.IsOnScreen)
					this.Invalidate();
			}
		}

		/// <summary>
		/// Updates many markers with at most one repaint. Unknown IDs are added, and AddMarker
		/// itself does not repaint.
		/// </summary>
		public void UpdateMarkers(List<GoogleMapMarker> Markers)
		{
			bool invalidated = false;
			GoogleMapMarker m;
			foreach (GoogleMapMarker marker in Markers)
			{
				if (this.markerIndex.ContainsKey(marker.uniqueID))
				{
					m = (this.markers[this.markerIndex[marker.uniqueID]]);
					if (m.UpdateParameters(marker) == true && invalidated == false && m.IsOnScreen)
						invalidated = true;
				}
				else
					this.AddMarker(marker);
			}

			if (invalidated == true) 
				this.Invalidate();
		}
		
		public GoogleMapMarker GetMarker(string UniqueName)
		{
			if (markerIndex.ContainsKey(UniqueName))
				return markers[markerIndex[UniqueName]];
			return null;
		}

		/// <summary>
		/// Index is a list position; an out-of-range value throws from the List indexer.
		/// </summary>
		public GoogleMapMarker GetMarker(int Index)
		{
			return markers[Index];
		}

		public int MarkerCount
		{
			get
			{
				return markers.Count;
			}
		}

		/// <summary>
		/// Returns the removed marker or null if the ID is unknown, and clears its ParentMap link.
		/// </summary>
		public GoogleMapMarker RemoveMarker(string UniqueName)
		{
			GoogleMapMarker m = null;
			if (markerIndex.ContainsKey(UniqueName))
			{
				int n = markerIndex[UniqueName];
                m = markers[n];

                // RemoveAt shifts every later marker down one place, so the dictionary is rebuilt.
                // Removing B from [A,B,C] moves C from 2 to 1.
                markers.RemoveAt(n);
                markerIndex = new Dictionary<String, int>();
				for (int i = 0; i < markers.Count; i++)
				{
					markerIndex.Add(markers[i].UniqueID, i);
				}

                m.ParentMap = null;
            }
			return m;
		}
                
		/// <summary>
		/// Repaints only when the marker under the pointer actually changes, so mouse moves over
		/// the same marker cost nothing.
		/// </summary>
		private void SelectMarker(GoogleMapMarker Marker)
		{
			if (this.selectedMarker != Marker)
			{
				this.selectedMarker = Marker;
				this.Invalidate();
			}
		}

		/// <summary>
		/// With no map it draws the loading panel or an error message. Otherwise the bitmap is
		/// drawn centred, shifted by a drag or scaled for a zoom preview, then markers, the zoom
		/// ladder and, during a fetch, the loading panel on top. Errors go to lastError so painting
		/// never throws.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			try
			{
				if (this.map == null)
				{
					if (loadingMap == true)
					{
						this.DrawLoadingPanel(pe.Graphics);
						return;
					}
					if (googleKey == null || googleKey.Length == 0)
					{
						// A missing key replaces any other stored error as the message shown.
						lastError = new Exception("Google Key missing.");
					}
					if (lastError == null)
						lastError = new Exception("No error returned.");
					pe.Graphics.DrawString("Map Unavailable\r\n" + lastError.Message, this.Font, SystemBrushes.ControlText, ClientRectangle, centerFormat);
					return;
				}

				Rectangle r = new Rectangle((this.Width - this.map.Width) / 2,
				                            (this.Height - this.map.Height) / 2,
				                            this.map.Width, this.map.Height);
				pe.Graphics.SmoothingMode = SmoothingMode.HighQuality;

				// Both points must be non-empty, so a drag that has not moved yet draws the map
				// unshifted. Dragging takes priority over the zoom preview.
				if (this.dragStart != Point.Empty && this.dragOffset != Point.Empty)
				{
					r.Offset(dragOffset);
				}
				else
				if (this.zoomDelta != 0)
				{
					// The preview is capped at 10 steps of scaling, even when zoomDelta is larger.
					Size s = MapConvert.GetPixelZoomDelta(this.map.Size, this.centerCoords.Latitude, this.centerCoords.Longitude, this.zoom, (this.zoomDelta > 10 ? 10 : this.zoomDelta));
					r.Inflate(s);
				}

				lock (this.map)
				{
					pe.Graphics.DrawImage(this.map, r);
				}

				if (!this.useGoogleMarkers)
				{
					// The 100-pixel margin lets markers just off the edge still draw labels that
					// reach into view. Culled markers lose their hitRect so HitTest cannot match a
					// stale label.
					Rectangle minClip = Rectangle.Inflate(this.ClientRectangle, 100, 100);
					lock (markers)
					{
						foreach (GoogleMapMarker m in markers)
						{
							if (this.selectedMarker != m)
							{
								// During zoom preview, culling is skipped because DrawMarker
								// recomputes each position at the target zoom, and the cached one
								// no longer applies.
								if (this.zoomDelta == 0)
								{
									if (!m.Visible || !minClip.Contains(m.PixelLocation.X + this.dragOffset.X, m.PixelLocation.Y + this.dragOffset.Y))
									{
										m.hitRect = Rectangle.Empty;
										continue;
									}
								}
								this.DrawMarker(m, pe.Graphics, this.dragOffset, false);
							}
						}
					}

					// Drawn after all the others so the hovered marker and its label sit on top.
					if (this.selectedMarker != null)
						this.DrawMarker(this.selectedMarker, pe.Graphics, this.dragOffset, true);
				}

				if (this.zoomDelta != 0)
				{
					// The ladder has 19 rows of 6 pixels, one per zoom level, with level 19 at the
					// top. Zoom 16 plus delta 2 gives curZoom 1, so the second row is highlighted.
					int itemHeight = 6;
					Font f = new Font("Arial", 18, FontStyle.Bold);
					SolidBrush sb = new SolidBrush(Color.FromArgb(150, Color.Black));
					Rectangle r2 = new Rectangle(10, 20, 24, 19 * itemHeight);
					GraphicsPath gp = UI.GetRoundedRectanglePath(new Rectangle(r2.Left - 6, r2.Top - 11, r2.Width + 12, r2.Height + 19), 6, 1);
					pe.Graphics.FillPath(sb, gp);
					gp.Dispose();

					pe.Graphics.DrawLine(Pens.LightSteelBlue, r2.Left, r2.Top - 1, r2.Right, r2.Top - 1);
					int curZoom = 19 - (this.zoom + this.zoomDelta);
					for (int i = 0; i < 19; i++)
					{
						if (i == curZoom)
							pe.Graphics.FillRectangle(Brushes.DodgerBlue, new Rectangle(r2.Left, r2.Top + i * itemHeight, r2.Width, itemHeight));
						pe.Graphics.DrawLine(Pens.LightSteelBlue, r2.Left, r2.Top + i * itemHeight + itemHeight - 1, r2.Right, r2.Top + i * itemHeight + itemHeight - 1);
					}

					sb.Dispose();
					f.Dispose();
				}

				if (loadingMap == true)
				{
					DrawLoadingPanel(pe.Graphics);
				}
				// A full paint clears lastError, so the next failure shows only its own message.
				lastError = null;
			}
			catch(Exception err)
			{
				lastError = err;
			}
		}

		/// <summary>
		/// Draws a 250x50 rounded box centred in the control, with the text in its left 200 pixels
		/// and a spinner in its right 50. The spinner shows the current frame opaque and the two
		/// frames before it at 0.66 and 0.33 opacity as a trail. Drawing errors are swallowed.
		/// </summary>
		private void DrawLoadingPanel(Graphics Graphics)
		{
			Font f = null;
            SolidBrush sb = null;
            GraphicsPath gp = null;
            ImageAttributes ia = new ImageAttributes();
            ColorMatrix cm = new ColorMatrix();

            try
            {
				Rectangle r = this.ClientRectangle;
				Rectangle r2 = new Rectangle((r.Width / 2) - 125, (this.ClientRectangle.Height / 2) - 20, 250, 50);
				f = new Font("Arial", 16, FontStyle.Bold);
				sb = new SolidBrush(Color.FromArgb(175, Color.Black));
				gp = UI.GetRoundedRectanglePath(r2, 11, 1);
				Graphics.SmoothingMode = SmoothingMode.HighQuality;
				Graphics.FillPath(sb, gp);
				r2 = new Rectangle(r2.Left, r2.Top, r2.Width - 50, r2.Height);
				Graphics.DrawString("Loading Map...", f, Brushes.AliceBlue, r2, centerFormat);

				cm.Matrix33 = (float) (0.33f);
				ia.SetColorMatrix(cm);
				Graphics.DrawImage(animationBack, new Rectangle(r2.Right, r2.Top + ((50 - animationBack.Height) / 2), animationBack.Width, animationBack.Height), 0, 0, animationBack.Width, animationBack.Height, GraphicsUnit.Pixel, ia);

				// One frame per paint, wrapping at the array length. At frame 0 the trail uses
				// frames 11 and 10.
				this.animationFrame++;
				if (this.animationFrame >= animationFrames.Length)
					this.animationFrame = 0;
				Graphics.DrawImage(animationFrames[(int) this.animationFrame], r2.Right, r2.Top + ((50 - animationFrames[0].Height) / 2), animationFrames[0].Width, animationFrames[0].Height);

				int next = this.animationFrame - 1;
				if (next < 0) next = animationFrames.Length - 1;
				Bitmap b = animationFrames[next];
				cm.Matrix33 = (float) (0.66f);
				ia.SetColorMatrix(cm);
				Graphics.DrawImage(b, new Rectangle(r2.Right, r2.Top + ((50 - b.Height) / 2), b.Width, b.Height), 0, 0, b.Width, b.Height, GraphicsUnit.Pixel, ia);

				next--;
				if (next < 0) next = animationFrames.Length - 1;
				b = animationFrames[next];
				cm.Matrix33 = (float) (0.33f);
				ia.SetColorMatrix(cm);
				Graphics.DrawImage(b, new Rectangle(r2.Right, r2.Top + ((50 - b.Height) / 2), b.Width, b.Height), 0, 0, b.Width, b.Height, GraphicsUnit.Pixel, ia);
			}
			catch
			{
			}
			finally
			{
				if (f != null)
					f.Dispose();
				if (sb != null)
					sb.Dispose();
				if (gp != null)
					gp.Dispose();
				if (ia != null)
					ia.Dispose();
			}
		}

        /// <summary>
        /// Uses the cached pixel location moved by the drag offset. During zoom preview it
        /// recomputes the position at the target zoom, and the drag offset is dropped. The label
        /// drawn depends on Style: SmallDescription, or Auto only when selected, gets the small
        /// label; LargeDescription gets the large one; otherwise there is none.
        /// </summary>
        void DrawMarker(GoogleMapMarker Marker, Graphics Graphics, Point Offset, bool DrawSelected)
		{
			Point p = Marker.PixelLocation;
			if (Offset != Point.Empty)
				p.Offset(Offset);
			if (this.zoomDelta != 0)
			{
				p = MapConvert.LatLngToPoint(Marker.Coordinates.Latitude, Marker.Coordinates.Longitude, this.zoom + this.zoomDelta, this.centerCoords.Latitude, this.centerCoords.Longitude, this.Width, this.Height);
			}

			if (Marker.Color != Color.Empty)
				DrawMarkerDot(Graphics, Marker.Color, p, DrawSelected);

            Bitmap b = null;
			if (Marker.Style == GoogleMapMarker.MarkerStyle.SmallDescription || (Marker.Style == GoogleMapMarker.MarkerStyle.Auto && DrawSelected == true))
				b = Marker.DrawSmall(DrawSelected);
			else if (Marker.Style == GoogleMapMarker.MarkerStyle.LargeDescription)
				b = Marker.DrawLarge(DrawSelected);
            if (b != null)
            {
				int whichSide = 12;

				// The label sits 12 pixels right of the dot and is centred 12 pixels above it.
				// With the dot at (100,100) and a 80x20 label, r is (112,78,80,20) and the pointer
				// runs from (105,95) to (112,85)-(112,91).
				Rectangle r = new Rectangle(p.X + whichSide, (p.Y - whichSide) - (b.Height / 2), b.Width, b.Height);
				Point p1 = new Point(p.X + 5,p.Y - 5);
				Point p2 = new Point(r.Left, r.Top + (r.Height / 2) - 3);

				Graphics.DrawImageUnscaled(b, r);

				GraphicsPath poly = new GraphicsPath();
				poly.AddPolygon(new Point[] {p1, p2, new Point(p2.X, p2.Y + 6)});
				poly.CloseFigure();
				LinearGradientBrush lgb = new LinearGradientBrush(new Rectangle(p1.X, p2.Y, whichSide, whichSide), Marker.Color, Color.FromArgb(70, Marker.Color), 180);
				Graphics.FillPath(lgb, poly);
				lgb.Dispose();
				poly.Dispose();
				// The label rectangle is kept for HitTest, so a click on the label counts as a
				// click on its marker.
				Marker.hitRect = r;
                b.Dispose();
            }
            else
                Marker.hitRect = Rectangle.Empty;
        }

		/// <summary>
		/// Draws a 12-pixel dot in the given colour, the overlay image at 0.75 opacity, and an
		/// outline at 0.4 of each channel: (200,100,50) gives (80,40,20). Selected dots also get a
		/// 22-pixel yellow glow and a 1.75-pixel outset outline.
		/// </summary>
		public static void DrawMarkerDot(Graphics Graphics, Color Color, Point PixelCenterLocation, bool DrawSelected)
		{
			GraphicsPath cp = null;
			SolidBrush sb = null;
			Pen cpen = null;
			GraphicsPath gp2 = null;
			try
			{
				cp = new GraphicsPath();
                cp.AddEllipse(new Rectangle(PixelCenterLocation.X - 6, PixelCenterLocation.Y - 6, 12, 12));
				cp.CloseFigure();

				sb = new SolidBrush(Color);
				Graphics.FillPath(sb, cp);

				Graphics.SmoothingMode = SmoothingMode.HighQuality;
                if (DrawSelected)
                {
                    gp2 = new GraphicsPath();
                    Rectangle r = new Rectangle(PixelCenterLocation.X - 11, PixelCenterLocation.Y - 11, 22, 22);
                    gp2.AddEllipse(r);
                    gp2.CloseFigure();

                    PathGradientBrush gb = new PathGradientBrush(gp2);
                    gb.CenterPoint = PixelCenterLocation;
                    gb.CenterColor = Color.FromArgb(250, 250, 150);
                    gb.SurroundColors = new Color[] { Color.Transparent };
                    gb.SetSigmaBellShape(0.25F, 0.95F);
                    gb.FocusScales = new PointF(0.1F, 0.1F);

                    Graphics.FillPath(gb, gp2);
                    gb.Dispose();
                    gp2.Dispose();
					gp2 = null;

                    cpen = new Pen(Color.FromArgb(Convert.ToInt32(Color.R * 0.4), Convert.ToInt32(Color.G * 0.4), Convert.ToInt32(Color.B * 0.4)), 1.75F);
					cpen.Alignment = PenAlignment.Outset;
                }
                else
				{
					cpen = new Pen(Color.FromArgb(Convert.ToInt32(Color.R * 0.4), Convert.ToInt32(Color.G * 0.4), Convert.ToInt32(Color.B * 0.4)));
				}
				Graphics.DrawImage(overDot, new Rectangle(PixelCenterLocation.X - 6, PixelCenterLocation.Y - 6, 13, 13), 0, 0, 13, 13, GraphicsUnit.Pixel, transparency[15]);
				Graphics.DrawPath(cpen, cp);

			}
			catch
			{
            }
			finally
			{
				if (cpen != null)
					cpen.Dispose();
				if (cp != null)
					cp.Dispose();
				if (sb != null)
					sb.Dispose();
				if (gp2 != null)
					gp2.Dispose();
			}
		}

		/// <summary>
		/// The target comes from contextMenu.Tag, set by OnMouseDown as either a marker or clicked
		/// coordinates. Tag is cleared right away so a later menu cannot act on a stale target. The
		/// address lookup runs synchronously on the UI thread.
		/// </summary>
		private void ContextMenu_Click(object Sender, EventArgs Arguments)
		{
			if (Sender is ToolStripMenuItem)
			{
				ToolStripMenuItem mnu = (ToolStripMenuItem)Sender;
				if (mnu.Name == "center" || mnu.Name == "address")
				{
					Coordinates c = null;
					if (this.contextMenu.Tag is GoogleMapMarker)
					{
                        c = ((GoogleMapMarker)this.contextMenu.Tag).Coordinates;
					}
					else if (this.contextMenu.Tag is Coordinates)
					{
						c = (Coordinates)this.contextMenu.Tag;
					}
					this.contextMenu.Tag = null;
					if (c != null)
					{
						if (mnu.Name == "center")
						{
							this.GetGoogleMap(c, this.zoom, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
						}
						else if (mnu.Name == "address")
						{
							string addr = GetAddressFromCoordinates(c, this.googleKey, this.googleSigningSecret);
							if (addr == null)
							{
								Err.ShowError(this, "No address can be determined from the coordinates you clicked on.", MessageBoxIcon.None);
								return;
							}
							// The address is split at its first ", " into two lines, the same
							// layout GetMarkerFromAddress uses for descriptions.
							if (addr.IndexOf(", ") > 0)
								addr = addr.Substring(0, addr.IndexOf(", ")) + "\r\n" + addr.Substring(addr.IndexOf(", ") + 2);
							Err.ShowError(this, addr, MessageBoxIcon.None);
						}
					}
				}
			}
		}

		/// <summary>
		/// Fetches deferred while hidden are made once the control becomes visible with no map.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (this.Visible == true && this.map == null)
			{
				this.RefreshMap();
			}
		}

		/// <summary>
		/// With no button held, the topmost marker under the pointer becomes selected, or none.
		/// With the left button held after a press on empty map, the drag offset follows the
		/// pointer.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (loadingMap) return;

			if (e.Button == MouseButtons.None)
			{
				GoogleMapMarker m = HitTest(e.Location, false);
				if (m != selectedMarker)
					SelectMarker(m);
			}
			else
			if (e.Button == MouseButtons.Left && this.dragStart != Point.Empty)
			{
				if (dragStart != e.Location && this.Cursor != dragCursor)
					this.Cursor = dragCursor;
				this.dragOffset = new Point(e.X - this.dragStart.X, e.Y - this.dragStart.Y);
				this.Invalidate();
            }
		}

		/// <summary>
		/// A right click records the marker or map coordinates under the pointer for the context
		/// menu. A left click on empty map starts a drag; a left click on a marker raises
		/// MarkerClicked. Left clicks are ignored while a zoom preview is pending.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (loadingMap) return;

			if (e.Button == MouseButtons.Right)
			{
				object clickedOn = this.HitTest(e.Location, false);
				if (clickedOn == null)
					clickedOn = this.PixelsToCoordinates(e.X, e.Y);
				this.contextMenu.Tag = clickedOn;
				return;
			}
			else if (e.Button == MouseButtons.Left && this.zoomDelta == 0)
			{
				GoogleMapMarker hitTest = this.HitTest(e.Location, false);
				if (hitTest == null && this.zoomDelta == 0)
				{
					this.dragStart = e.Location;
					this.dragOffset = Point.Empty;
					return;
				}
				try
				{
					this.MarkerClicked?.Invoke(hitTest);
				}
				catch
				{
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
            if (loadingMap) return;

            // The menu is shown at the live cursor position rather than e.Location.
            Point pos = this.PointToClient(Control.MousePosition);

            if (e.Button == MouseButtons.Right && this.contextMenu.Tag != null)
			{
				string label = "Center Here";
				if (this.contextMenu.Tag is GoogleMapMarker)
				{
					label = "Center on " + ((GoogleMapMarker) this.contextMenu.Tag).Text;
				}
				this.contextMenu.Items["center"].Text = label;

				this.contextMenu.Show(this, pos);
			}
			
			// A drag only commits when it passes 5% of the map size on either axis, so more than
			// 32 pixels on a 640-pixel map. Shorter drags snap back.
			if (this.dragStart != Point.Empty)
			{
                this.dragOffset = new Point(e.X - this.dragStart.X, e.Y - this.dragStart.Y);
                try
                {
                    this.Cursor = Cursors.Default;
                    if (e.Button == MouseButtons.Left)
                    {
                        if (Math.Abs(this.dragOffset.X) > Convert.ToInt32(this.mapSize.Width * 0.05) || Math.Abs(this.dragOffset.Y) > Convert.ToInt32(this.mapSize.Height * 0.05))
                        {
                            // The center moves opposite to the drag, so the map follows the
                            // pointer. dragOffset is still set during the fetch, so paints keep
                            // the shifted image until it returns.
                            this.GetGoogleMap(this.centerCoords.AdjustByPixels(new Point(this.dragOffset.X * -1, this.dragOffset.Y * -1), this.zoom), this.zoom, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
                        }
                        else
                            this.Invalidate();
                    }
                }
                finally
                {
                    // Drag state is always cleared, even if the fetch throws.
                    dragStart = Point.Empty;
                    dragOffset = Point.Empty;
                }
            }
		}

		/// <summary>
		/// Marker pixel positions are cached and read by OnPaint and HitTest, so they are
		/// recomputed whenever the control's size changes.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
            foreach (GoogleMapMarker m in this.markers)
                m.UpdatePixelLocation();
            this.Invalidate();
		}

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            // Focusing on hover lets wheel and Ctrl-key input reach the control without a click.
            this.Focus();
        }
		
		/// <summary>
		/// Each notch moves the pending zoomDelta one step, keeping zoom plus delta within 1..19,
		/// and repaints the preview at once. From zoom 16, three notches up reach 19 and a fourth
		/// is ignored. Keyboard-made events use location (0,0), which passes the client-area test.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (loadingMap) return;

			if (!this.ClientRectangle.Contains(e.Location))
				return;

            this.zoomAcceptTimer.Enabled = false;

			if (e.Delta < 0)
			{
				if (this.zoom + this.zoomDelta > 1)
				{
					this.zoomDelta--;
                    this.Refresh();
				}
			}
			else if (e.Delta > 0)
            {
				if (this.zoom + this.zoomDelta >= 19) return;
				this.zoomDelta++;
				this.Refresh();
			}

			// If the notches cancel out back to zero, the timer stays off and nothing is fetched.
			if (this.zoomDelta != 0)
				this.zoomAcceptTimer.Enabled = true;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			KeyEventArgs e = new KeyEventArgs(keyData);

			if (e.Control)
			{
				if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus)
				{
					// Ctrl+plus and Ctrl+minus act as one wheel notch up or down, so they share
					// the preview and the delayed commit.
					this.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 1));
                    return true;
				}
				else if (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus)
				{
					this.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, -1));
                    return true;
				}
                else if (e.KeyCode == Keys.Up)
				{
					// Ctrl+arrows pan by 40% of the map height on both axes, so 256 pixels on a
					// 640-pixel map. These cases then fall through to base.ProcessCmdKey.
					this.GetGoogleMap(this.centerCoords.AdjustByPixels(new Point(0, Convert.ToInt32(this.mapSize.Height * 0.4) * -1), this.zoom), this.zoom, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
				}
				else if (e.KeyCode == Keys.Down)
				{
					this.GetGoogleMap(this.centerCoords.AdjustByPixels(new Point(0, Convert.ToInt32(this.mapSize.Height * 0.4)), this.zoom), this.zoom, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
				}
				else if (e.KeyCode == Keys.Left)
				{
					this.GetGoogleMap(this.centerCoords.AdjustByPixels(new Point(Convert.ToInt32(this.mapSize.Height * 0.4) * -1, 0), this.zoom), this.zoom, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
				}
				else if (e.KeyCode == Keys.Right)
				{
					this.GetGoogleMap(this.centerCoords.AdjustByPixels(new Point(Convert.ToInt32(this.mapSize.Height * 0.4), 0), this.zoom), this.zoom, this.mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
				}
			}
			else if (e.KeyCode == Keys.Escape && this.dragStart != Point.Empty)
			{
                this.dragStart = Point.Empty;
                this.dragOffset = Point.Empty;
                this.Cursor = Cursors.Default;
                this.Invalidate();
                return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Commits the pending zoom. zoomDelta is reset only after the fetch returns, so paints
		/// during the fetch keep showing the preview. A request dropped because a fetch is already
		/// running is lost.
		/// </summary>
		private void zoomAcceptTimer_Tick(object sender, EventArgs e)
		{
			this.zoomAcceptTimer.Enabled = false;
			if (this.zoomDelta != 0)
			{
				this.GetGoogleMap(this.centerCoords, this.zoom + this.zoomDelta, mapSize, this.sensor, this.mapType, this.useGoogleMarkers, false);
				this.zoomDelta = 0;
            }
		}

		/// <summary>
		/// Converts client pixels to coordinates using the committed center and zoom and the
		/// control's current size.
		/// </summary>
		public Coordinates PixelsToCoordinates(int X, int Y)
		{
			return MapConvert.PointToLatLng(X, Y, this.zoom, this.centerCoords.Latitude, this.centerCoords.Longitude, this.Width, this.Height);
		}

		public Point CoordinatesToPixels(Coordinates Coordinates)
		{
			return MapConvert.LatLngToPoint(Coordinates.Latitude, Coordinates.Longitude, this.zoom, this.centerCoords.Latitude, this.centerCoords.Longitude, this.Width, this.Height);
		}

		/// <summary>
		/// Scans from the last marker to the first, so the marker drawn on top wins. A point hits a
		/// marker if it falls in the label rectangle from the last paint, or within 6 pixels of the
		/// dot on both axes.
		/// </summary>
		public GoogleMapMarker HitTest(Point PixelLocation, bool IncludeInvisible)
		{
			GoogleMapMarker m = null;
			int x = PixelLocation.X;
			int y = PixelLocation.Y;
			Point p;
			for (int i = this.markers.Count - 1; i >= 0; i--)
			{
				m = this.markers[i];
				if (IncludeInvisible || m.Visible == true)
				{
					if (m.hitRect != Rectangle.Empty && m.hitRect.Contains(PixelLocation))
						return m;
					p = m.PixelLocation;
					if (Math.Abs(p.X - x) < 7 && Math.Abs(p.Y - y) < 7)
					    return m;
				}
			}

			return null;
		}

		/// <summary>
		/// How each value becomes the format parameter is decided in CreateURL; Auto depends on the
		/// map type.
		/// </summary>
		public enum GoogleMapFormats : byte
		{
			Auto = 0,
			GIF = 1,
			JPG = 2,
			JPGBaseline = 3,
			PNG8 = 4,
			PNG32 = 5
		}

		public enum GoogleMapTypes : byte
		{
			Roadmap,
			Satellite,
			Terrain,
			Hybrid
		}

		/// <summary>
		/// Raised by OnMouseDown with the clicked marker.
		/// </summary>
		public delegate void MarkerClickedHandler(GoogleMapMarker Marker);
	}
}
