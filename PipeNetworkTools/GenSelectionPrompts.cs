using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI;
using RaldaTia.Localization;
using Settings.Enums;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace PipeNetworkTools
{
    /// <summary>
    /// Command line prompts of the commands. An object prompt gives ObjectId.Null when it is
    /// cancelled or answered with Enter; a value prompt gives the sentinel value its callers test.
    /// </summary>
    public class GenSelectionPrompts
    {
        /// <summary>
        /// True when one of the keywords has the given display name.
        /// </summary>
        public static bool CheckKeyWordListForValue(KeywordCollection keywords, string value)
        {
            for (int i = 0; i < keywords.Count; i++)
            {
                if (keywords[i].DisplayName == value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pipe in plan, or also a profile view part when profPartBool is set.
        /// </summary>
        public static ObjectId PromptPipe(PromptHelperData data)
        {
            return PromptObject(data, "", MessageStrings.MessageSelectedObjectNotPipe, out _,
                data.profPartBool ? new[] { typeof(Pipe), typeof(ProfileViewPart) } : new[] { typeof(Pipe) });
        }

        /// <summary>
        /// The pipe whose elevation is labelled: a pipe in plan.
        /// </summary>
        public static ObjectId PromptPipeElev(PromptHelperData data)
        {
            return PromptPipe(data);
        }

        /// <summary>
        /// Structure in plan or a profile view part; callers map the profile view part to its plan part.
        /// </summary>
        public static ObjectId PromptStructure(PromptHelperData data)
        {
            return PromptObject(data, "", MessageStrings.MessageSelectedObjectNotStructure, out _, typeof(Structure), typeof(ProfileViewPart));
        }

        public static ObjectId PromptProfileView(PromptHelperData data)
        {
            return PromptObject(data, "", MessageStrings.MessageSelectedObjectNotProfileView, out _, typeof(ProfileView));
        }

        /// <summary>
        /// Surface, or also a profile when allowProfileSelection is set. Enter gives the surface
        /// named surfaceName when one is given.
        /// </summary>
        public static ObjectId PromptSurface(PromptHelperData data, string surfaceName = "")
        {
            if (!GenSurfaceFunctions.HasSurfacesInDwg())
            {
                data.doc.Editor.WriteMessage(Environment.NewLine + StringResources.NoSurfacesInDrawing);
                return ObjectId.Null;
            }
            PromptStatus status;
            ObjectId surfaceId = data.allowProfileSelection ?
                PromptObject(data, surfaceName, MessageStrings.MessageSelectedObjectNotSurfaceOrProfile, out status, typeof(Surface), typeof(Profile)) :
                PromptObject(data, surfaceName, MessageStrings.MessageSelectedObjectNotSurface, out status, typeof(Surface));
            // Enter with a default name answers with that surface.
            if (status == PromptStatus.None && !string.IsNullOrEmpty(surfaceName))
            {
                surfaceId = GenSurfaceFunctions.GetSurfaceIdByName(surfaceName);
            }
            return surfaceId;
        }

        /// <summary>
        /// Alignment; Enter gives the alignment named alignmentName when one is given.
        /// </summary>
        public static ObjectId PromptAlignment(PromptHelperData data, string alignmentName = "")
        {
            if (GenAlignmentFunctions.GetListOfAlignmentsInDwg(false).Count == 0)
            {
                data.doc.Editor.WriteMessage(Environment.NewLine + StringResources.NoAligmentsInDrawing);
                return ObjectId.Null;
            }
            ObjectId alignmentId = PromptObject(data, alignmentName, MessageStrings.MessageSelectedObjectNotAlignment, out PromptStatus status, typeof(Alignment));
            if (status == PromptStatus.None && !string.IsNullOrEmpty(alignmentName))
            {
                bool found = false;
                alignmentId = GenAlignmentFunctions.GetAlignIdByName(alignmentName, ref found);
            }
            return alignmentId;
        }

        /// <summary>
        /// Pipe or structure in plan, or a profile view part. Enter gives ObjectId.Null with status
        /// None, so callers can offer a list instead.
        /// </summary>
        public static ObjectId PromptPipeStructure(Document doc, string prompt, out PromptStatus status)
        {
            string keyword = null;
            return PromptPipeStructure(doc, prompt, new List<string>(), ref keyword, out status);
        }

        /// <summary>
        /// Like PromptPipeStructure with keywords; a chosen keyword is returned in keyword.
        /// </summary>
        public static ObjectId PromptKeywordPipeStructure(Document doc, string prompt, List<string> keywords, ref string keyword)
        {
            return PromptPipeStructure(doc, prompt, keywords, ref keyword, out PromptStatus status);
        }

        /// <summary>
        /// Part picked in a profile view.
        /// </summary>
        public static ObjectId PromptProfilePart(Document doc, string prompt)
        {
            return PromptObject(new PromptHelperData { doc = doc, prmptStrg = prompt }, "", MessageStrings.MessageSelectedObjectNotPipePartProfile, out _, typeof(ProfileViewPart));
        }

        /// <summary>
        /// A cancelled pick gives a point with a Z of -11111.
        /// </summary>
        public static Point3d PromptPoint(Document doc, string prompt)
        {
            PromptPointResult result = doc.Editor.GetPoint(new PromptPointOptions(prompt));
            return result.Status == PromptStatus.OK ? result.Value : new Point3d(0, 0, -11111);
        }

        /// <summary>
        /// A cancel gives positive infinity.
        /// </summary>
        public static double PromptForStation(Document doc, string prompt)
        {
            PromptDoubleResult result = doc.Editor.GetDouble(new PromptDoubleOptions(prompt));
            return result.Status == PromptStatus.OK ? result.Value : double.PositiveInfinity;
        }

        /// <summary>
        /// Enter keeps the given elevation; a cancel gives -100000.
        /// </summary>
        public static double PromptForElevation(Document doc, string partName, double elevation, AlignMode alignMode)
        {
            PromptDoubleOptions options = new PromptDoubleOptions(Environment.NewLine +
                string.Format(PromptStrings.PromptEnterPipeEndElevation, partName, Formatting.ConvertMode(alignMode)) + ": ")
            {
                DefaultValue = elevation,
                UseDefaultValue = true,
                AllowNone = true
            };
            PromptDoubleResult result = doc.Editor.GetDouble(options);
            if (result.Status == PromptStatus.None)
            {
                return elevation;
            }
            return result.Status == PromptStatus.OK ? result.Value : -100000;
        }

        /// <summary>
        /// Enter keeps the default; a cancel gives -999999999.0 and the Surface keyword, offered when
        /// inclSurface is set, gives -888888888.0.
        /// </summary>
        public static double PromptForElevationAdjustment(Document doc, string prompt, double defaultValue, bool inclSurface = false)
        {
            PromptDoubleOptions options = new PromptDoubleOptions(prompt)
            {
                DefaultValue = defaultValue,
                UseDefaultValue = true,
                AllowNone = true
            };
            if (inclSurface)
            {
                options.Keywords.Add(Keywords.KeywordSurface);
            }
            PromptDoubleResult result = doc.Editor.GetDouble(options);
            switch (result.Status)
            {
                case PromptStatus.OK:
                    return result.Value;
                case PromptStatus.None:
                    return defaultValue;
                case PromptStatus.Keyword:
                    return -888888888.0;
                default:
                    return -999999999.0;
            }
        }

        /// <summary>
        /// Returns the slope as typed, in the units of slopeMode, or the Ignore keyword when
        /// inclIgnore offers it. Enter gives the default when useDefault is set and the default is a
        /// number; a cancel gives null.
        /// </summary>
        public static string PromptForSlope(Document doc, string prompt, SlopeMode slopeMode, bool inclIgnore, double defaultSlope, bool useDefault)
        {
            PromptDoubleOptions options = new PromptDoubleOptions(prompt)
            {
                AllowNegative = false,
                AllowNone = useDefault && !double.IsNaN(defaultSlope)
            };
            if (options.AllowNone)
            {
                options.DefaultValue = defaultSlope;
                options.UseDefaultValue = true;
            }
            if (inclIgnore)
            {
                options.Keywords.Add(Keywords.KeywordIgnore);
            }
            PromptDoubleResult result = doc.Editor.GetDouble(options);
            switch (result.Status)
            {
                case PromptStatus.OK:
                    return result.Value.ToString();
                case PromptStatus.None:
                    return defaultSlope.ToString();
                case PromptStatus.Keyword:
                    return Keywords.KeywordIgnore;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The default is the number in selKWord. A cancel sets escapeFromPrompt and gives the default.
        /// </summary>
        public static int PromptForInteger(ref PromptHelperData data)
        {
            int.TryParse(data.selKWord, out int defaultValue);
            PromptIntegerOptions options = new PromptIntegerOptions(data.prmptStrg)
            {
                DefaultValue = defaultValue,
                UseDefaultValue = true,
                AllowNone = true
            };
            PromptIntegerResult result = data.doc.Editor.GetInteger(options);
            data.escapeFromPrompt = result.Status == PromptStatus.Cancel;
            return result.Status == PromptStatus.OK ? result.Value : defaultValue;
        }

        /// <summary>
        /// Selects objects whose DXF name is in ObjectTypes (any object when null), offering the Exit
        /// keyword and, with settings, the Settings keyword. A typed keyword is returned in selKWord
        /// with a null result; Escape sets escapeFromPrompt and gives null; an empty selection gives
        /// an empty collection.
        /// </summary>
        public static ObjectIdCollection PromptForObjectsByType(ref PromptHelperData data)
        {
            data.selKWord = null;
            data.escapeFromPrompt = false;
            PromptSelectionOptions options = new PromptSelectionOptions();
            options.Keywords.Add(Keywords.KeywordExit);
            if (data.settings)
            {
                options.Keywords.Add(Keywords.KeywordSettings);
            }
            options.MessageForAdding = data.prmptStrg + options.Keywords.GetDisplayString(true);
            if (data.PromptRemoveString != null)
            {
                options.MessageForRemoval = data.PromptRemoveString;
            }
            string keyword = null;
            options.KeywordInput += (sender, e) => keyword = e.Input;

            PromptSelectionResult result = data.doc.Editor.GetSelection(options, data.ObjectTypes == null ? null :
                new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, string.Join(",", data.ObjectTypes)) }));

            if (keyword != null)
            {
                data.selKWord = keyword;
                return null;
            }
            if (result.Status == PromptStatus.OK)
            {
                return new ObjectIdCollection(result.Value.GetObjectIds());
            }
            if (result.Status == PromptStatus.Cancel)
            {
                data.escapeFromPrompt = true;
                return null;
            }
            return new ObjectIdCollection();
        }

        private static ObjectId PromptPipeStructure(Document doc, string prompt, List<string> keywords, ref string keyword, out PromptStatus status)
        {
            PromptEntityOptions options = new PromptEntityOptions(prompt);
            options.SetRejectMessage(Environment.NewLine + MessageStrings.MessageSelectedObjectNotPipeStructure);
            options.AddAllowedClass(typeof(Pipe), false);
            options.AddAllowedClass(typeof(Structure), false);
            options.AddAllowedClass(typeof(ProfileViewPart), false);
            options.AllowNone = true;
            foreach (string word in keywords)
            {
                options.Keywords.Add(word);
            }
            PromptEntityResult result = doc.Editor.GetEntity(options);
            status = result.Status;
            if (result.Status == PromptStatus.Keyword)
            {
                keyword = result.StringResult;
            }
            return result.Status == PromptStatus.OK ? result.ObjectId : ObjectId.Null;
        }

        /// <summary>
        /// Picks one object of the given types. The Settings keyword opens the settings and asks
        /// again.
        /// </summary>
        private static ObjectId PromptObject(PromptHelperData data, string defaultName, string rejectMessage, out PromptStatus status, params Type[] types)
        {
            string message = data.prmptStrg;
            if (!string.IsNullOrEmpty(defaultName))
            {
                message = message.TrimEnd(' ', ':') + " <" + defaultName + ">: ";
            }
            else if (data.allowNone && data.showNone)
            {
                message = message.TrimEnd(' ', ':') + " <" + PromptStrings.PromptEnterForNone + ">: ";
            }
            while (true)
            {
                PromptEntityOptions options = new PromptEntityOptions(message);
                options.SetRejectMessage(Environment.NewLine + rejectMessage);
                foreach (Type type in types)
                {
                    options.AddAllowedClass(type, false);
                }
                options.AllowNone = data.allowNone || !string.IsNullOrEmpty(defaultName);
                if (data.settings)
                {
                    options.Keywords.Add(Keywords.KeywordSettings);
                }
                PromptEntityResult result = data.doc.Editor.GetEntity(options);
                status = result.Status;
                if (result.Status == PromptStatus.Keyword)
                {
                    DialogHelper.ShowSettings(data.settingsCollection, data.SettingsType);
                    continue;
                }
                return result.Status == PromptStatus.OK ? result.ObjectId : ObjectId.Null;
            }
        }
    }
}
