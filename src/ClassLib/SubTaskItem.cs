/*
 * Carries the settings for one sub-task as serializable properties. Source and ID are XML
 * attributes, while the rest carry no attributes and would become child elements under
 * XmlSerializer. Nearly every value, including frame numbers, image sizes and gamma values, is a
 * string, and no setter parses or range-checks it, so callers must convert and validate. The
 * Elements and TilingInfoList collections and the nested VRPhoton object start as null and exist
 * only once a caller assigns them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
	public class SubTaskItem
	{
		private string source;
		private string id;
		private string renderLayer;
		private string camera;
		private string dupPath;
		private string outputLocalDir;
		private string outputFileName;
		private string renderElements;
		/// <summary>
		/// Starts null rather than empty, so code that iterates Elements must check for null first.
		/// </summary>
		private List<Element> elements;
		/// <summary>
		/// FrameCount, FrameStart, FrameEnd and FrameStep are separate strings, and nothing
		/// recomputes the count from the others. For example, start 1, end 10 and step 3 give
		/// frames 1, 4, 7 and 10, a count of (10-1)/3+1 = 4, but only if a caller computes and
		/// stores it.
		/// </summary>
		private string frameCount;
		private string frameStart;
		private string frameEnd;
		private string frameStep;
		/// <summary>
		/// FrameListString and FrameList are stored independently, so setting one does not update
		/// the other.
		/// </summary>
		private string frameListString;
		private string frameList;
		/// <summary>
		/// Width, height and pixel aspect are strings. A width such as "1920" must be parsed before
		/// use, and a non-numeric value is accepted here without error.
		/// </summary>
		private string imageWidth;
		private string imageHeight;
		private string pixelAspect;
		/// <summary>
		/// The code enforces no link between the GammaCorrection switch and the two gamma values,
		/// so the values can be set while the switch is off, or left empty while it is on.
		/// </summary>
		private string gammaCorrection;
		private string gammaValueIn;
		private string gammaValueOut;
		/// <summary>
		/// StillFrame, ContinueOnError, ShowRFW and Verbose are flags held as strings rather than
		/// booleans, so any text is accepted and whatever reads them decides what it means.
		/// </summary>
		private string stillFrame;
		private string continueOnError;
		private string showRFW;
		private string verbose;
		private string bitmapPath;
		private string xrefPath;
		private string pathFile;
		private string cmdFile;
		private string sceneState;
		private string preset;
		/// <summary>
		/// TilingRenderType and TilingInfoList are set separately. The list starts null and is
		/// neither filled nor cleared when the type changes.
		/// </summary>
		private string tilingRenderType;
		private List<TilingInfo> tilingInfoList;
		/// <summary>
		/// PreviewRender and MakeMovie each pair a switch string with start/step or start/end
		/// strings. None of these is checked against the frame range above.
		/// </summary>
		private string previewRender;
		private string previewRenderStart;
		private string previewRenderStep;
		private string makeMovie;
		private string makeMovieStart;
		private string makeMovieEnd;
		private string renderer;
		/// <summary>
		/// VRPhotonRender defaults to false and is not tied to vrPhoton, so it can be true while
		/// the VRPhoton object is still null.
		/// </summary>
		private bool vrPhotonRender;
		private VRPhoton vrPhoton;

		[XmlAttribute]
		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		/// <summary>
		/// ID is a plain string attribute, with no uniqueness check across sub-tasks.
		/// </summary>
		[XmlAttribute]
		public string ID
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public string RenderLayer
		{
			get
			{
				return renderLayer;
			}
			set
			{
				renderLayer = value;
			}
		}

		public string Camera
		{
			get
			{
				return camera;
			}
			set
			{
				camera = value;
			}
		}

		public string DupPath
		{
			get
			{
				return dupPath;
			}
			set
			{
				dupPath = value;
			}
		}

		public string OutputLocalDir
		{
			get
			{
				return outputLocalDir;
			}
			set
			{
				outputLocalDir = value;
			}
		}

		public string OutputFileName
		{
			get
			{
				return outputFileName;
			}
			set
			{
				outputFileName = value;
			}
		}

		public string RenderElements
		{
			get
			{
				return renderElements;
			}
			set
			{
				renderElements = value;
			}
		}

		public List<Element> Elements
		{
			get
			{
				return elements;
			}
			set
			{
				elements = value;
			}
		}

		public string FrameCount
		{
			get
			{
				return frameCount;
			}
			set
			{
				frameCount = value;
			}
		}

		public string FrameStart
		{
			get
			{
				return frameStart;
			}
			set
			{
				frameStart = value;
			}
		}

		public string FrameEnd
		{
			get
			{
				return frameEnd;
			}
			set
			{
				frameEnd = value;
			}
		}

		public string FrameStep
		{
			get
			{
				return frameStep;
			}
			set
			{
				frameStep = value;
			}
		}

		public string FrameListString
		{
			get
			{
				return frameListString;
			}
			set
			{
				frameListString = value;
			}
		}

		public string FrameList
		{
			get
			{
				return frameList;
			}
			set
			{
				frameList = value;
			}
		}

		public string ImageWidth
		{
			get
			{
				return imageWidth;
			}
			set
			{
				imageWidth = value;
			}
		}

		public string ImageHeight
		{
			get
			{
				return imageHeight;
			}
			set
			{
				imageHeight = value;
			}
		}

		public string PixelAspect
		{
			get
			{
				return pixelAspect;
			}
			set
			{
				pixelAspect = value;
			}
		}

		public string GammaCorrection
		{
			get
			{
				return gammaCorrection;
			}
			set
			{
				gammaCorrection = value;
			}
		}

		public string GammaValueIn
		{
			get
			{
				return gammaValueIn;
			}
			set
			{
				gammaValueIn = value;
			}
		}

		public string GammaValueOut
		{
			get
			{
				return gammaValueOut;
			}
			set
			{
				gammaValueOut = value;
			}
		}

		public string StillFrame
		{
			get
			{
				return stillFrame;
			}
			set
			{
				stillFrame = value;
			}
		}

		public string ContinueOnError
		{
			get
			{
				return continueOnError;
			}
			set
			{
				continueOnError = value;
			}
		}

		public string ShowRFW
		{
			get
			{
				return showRFW;
			}
			set
			{
				showRFW = value;
			}
		}

		public string Verbose
		{
			get
			{
				return verbose;
			}
			set
			{
				verbose = value;
			}
		}

		public string BitmapPath
		{
			get
			{
				return bitmapPath;
			}
			set
			{
				bitmapPath = value;
			}
		}

		public string XrefPath
		{
			get
			{
				return xrefPath;
			}
			set
			{
				xrefPath = value;
			}
		}

		public string PathFile
		{
			get
			{
				return pathFile;
			}
			set
			{
				pathFile = value;
			}
		}

		public string CMDFile
		{
			get
			{
				return cmdFile;
			}
			set
			{
				cmdFile = value;
			}
		}

		public string SceneState
		{
			get
			{
				return sceneState;
			}
			set
			{
				sceneState = value;
			}
		}

		public string Preset
		{
			get
			{
				return preset;
			}
			set
			{
				preset = value;
			}
		}

		public string TilingRenderType
		{
			get
			{
				return tilingRenderType;
			}
			set
			{
				tilingRenderType = value;
			}
		}

		public List<TilingInfo> TilingInfoList
		{
			get
			{
				return tilingInfoList;
			}
			set
			{
				tilingInfoList = value;
			}
		}

		public string PreviewRender
		{
			get
			{
				return previewRender;
			}
			set
			{
				previewRender = value;
			}
		}

		public string PreviewRenderStart
		{
			get
			{
				return previewRenderStart;
			}
			set
			{
				previewRenderStart = value;
			}
		}

		public string PreviewRenderStep
		{
			get
			{
				return previewRenderStep;
			}
			set
			{
				previewRenderStep = value;
			}
		}

		public string MakeMovie
		{
			get
			{
				return makeMovie;
			}
			set
			{
				makeMovie = value;
			}
		}

		public string MakeMovieStart
		{
			get
			{
				return makeMovieStart;
			}
			set
			{
				makeMovieStart = value;
			}
		}

		public string MakeMovieEnd
		{
			get
			{
				return makeMovieEnd;
			}
			set
			{
				makeMovieEnd = value;
			}
		}

		/// <summary>
		/// This Renderer is separate from AppInfo.Renderer, and nothing here copies one into the
		/// other.
		/// </summary>
		public string Renderer
		{
			get
			{
				return renderer;
			}
			set
			{
				renderer = value;
			}
		}

		public bool VRPhotonRender
		{
			get
			{
				return vrPhotonRender;
			}
			set
			{
				vrPhotonRender = value;
			}
		}

		public VRPhoton VRPhoton
		{
			get
			{
				return vrPhoton;
			}
			set
			{
				vrPhoton = value;
			}
		}
	}
}
