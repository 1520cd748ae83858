using Norritia.WPF.Flow;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

namespace Norritia.WPF.XMLFlow
{
    /// <summary>
    /// Writes a diagram as XML and reads it back, and uses the same XML text for the clipboard.
    /// The root is AddFlow with Nodes/Node, Links/Link and Captions/Caption; links name their ends
    /// and captions their owner by index in the Node (or Link) list. Every property is written, so
    /// the items read back do not depend on the models of the control that reads them, brushes
    /// and images included.
    /// </summary>
    public static class Serial
    {
        /// <summary>
        /// Returns the whole diagram as an AddFlow element.
        /// </summary>
        public static XElement SaveXML(AddFlow addflow)
        {
            return GetXML(addflow,
                addflow.Items.OfType<Node>().ToList(),
                addflow.Items.OfType<Link>().ToList(),
                addflow.Items.OfType<Caption>().ToList());
        }

        /// <summary>
        /// Adds the items of an AddFlow element to the diagram. Nothing is cleared first; the
        /// caller clears the diagram and the undo stack.
        /// </summary>
        public static void LoadXML(AddFlow addflow, XElement root)
        {
            AddItems(addflow, root);
        }

        /// <summary>
        /// Copies the selection to the clipboard, then deletes the selection as one undoable
        /// action.
        /// </summary>
        public static void Cut(AddFlow addflow)
        {
            Copy(addflow);
            addflow.Delete();
        }

        /// <summary>
        /// Puts the selected nodes and captions on the clipboard as XML text, with the selected
        /// links whose two ends are selected too. A caption whose owner is not copied is copied
        /// without owner.
        /// </summary>
        public static void Copy(AddFlow addflow)
        {
            List<Node> nodes = addflow.Items.OfType<Node>().Where(node => node.IsSelected).ToList();
            List<Link> links = addflow.Items.OfType<Link>().Where(link => link.IsSelected && nodes.Contains(link.Org) && nodes.Contains(link.Dst)).ToList();
            List<Caption> captions = addflow.Items.OfType<Caption>().Where(caption => caption.IsSelected).ToList();
            Clipboard.SetText(GetXML(addflow, nodes, links, captions).ToString());
        }

        /// <summary>
        /// Adds the items of the clipboard's XML text as one undoable action, at the place they
        /// were copied from, and makes them the selection. Text that is not an AddFlow element is
        /// ignored.
        /// </summary>
        public static void Paste(AddFlow addflow, bool b)
        {
            // b: its only caller passes false and nothing tells what it means, so it is not used.
            XElement root;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(Clipboard.GetText()), settings))
                    root = XElement.Load(reader);
            }
            catch (XmlException)
            {
                return;
            }
            if (root.Name != "AddFlow")
                return;

            addflow.UnselectAll();
            addflow.TaskManager.BeginAction((int)Norritia.WPF.Flow.Action.Paste);
            List<Item> items = AddItems(addflow, root);
            addflow.TaskManager.EndAction();
            foreach (Item item in items)
            {
                item.IsSelected = true;
            }
        }

        #region Save XML

        private static XElement GetXML(AddFlow addflow, List<Node> nodes, List<Link> links, List<Caption> captions)
        {
            XElement xmlDiagram = new XElement("AddFlow",
                new XAttribute("Nodes", nodes.Count),
                new XAttribute("Links", links.Count),
                new XAttribute("Captions", captions.Count));
            xmlDiagram.Add(new XElement("Nodes", nodes.Select(node => GetNodeXML(addflow, node))));
            xmlDiagram.Add(new XElement("Links", links.Select(link => GetLinkXML(addflow, nodes, link))));
            xmlDiagram.Add(new XElement("Captions", captions.Select(caption => GetCaptionXML(addflow, nodes, links, caption))));
            return xmlDiagram;
        }

        private static XElement GetNodeXML(AddFlow addflow, Node node)
        {
            XElement xml = new XElement("Node");
            AddContentItemXML(addflow, xml, node);
            xml.Add(new XAttribute("InConnectionMode", node.InConnectionMode),
                new XAttribute("OutConnectionMode", node.OutConnectionMode),
                new XAttribute("IsInLinkable", node.IsInLinkable),
                new XAttribute("IsOutLinkable", node.IsOutLinkable),
                new XElement("PinsLayout", node.PinsLayout == null ? "" : Format(node.PinsLayout)));
            return xml;
        }

        /// <summary>
        /// Org and Dst are positions in the nodes list, which is the order the Node elements are
        /// written in.
        /// </summary>
        private static XElement GetLinkXML(AddFlow addflow, List<Node> nodes, Link link)
        {
            XElement xml = new XElement("Link",
                new XAttribute("Org", nodes.IndexOf(link.Org)),
                new XAttribute("Dst", nodes.IndexOf(link.Dst)));
            AddItemXML(addflow, xml, link);
            xml.Add(new XAttribute("PinOrgIndex", link.PinOrgIndex),
                new XAttribute("PinDstIndex", link.PinDstIndex),
                new XAttribute("LineStyle", link.LineStyle),
                new XAttribute("RoundedCornerSize", link.RoundedCornerSize),
                new XAttribute("TextPlacementMode", link.TextPlacementMode),
                new XAttribute("IsOrientedText", link.IsOrientedText),
                new XAttribute("IsStretchable", link.IsStretchable),
                new XElement("Points", Format(link.Points)),
                GetGeometryXML("ArrowGeometryDst", link.ArrowGeometryDst),
                GetGeometryXML("ArrowGeometryOrg", link.ArrowGeometryOrg),
                GetGeometryXML("ArrowGeometryMid", link.ArrowGeometryMid));
            return xml;
        }

        /// <summary>
        /// The owner is written as OwnerNode or OwnerLink, a position in the written lists; an
        /// owner that is not written leaves the caption free.
        /// </summary>
        private static XElement GetCaptionXML(AddFlow addflow, List<Node> nodes, List<Link> links, Caption caption)
        {
            XElement xml = new XElement("Caption");
            AddContentItemXML(addflow, xml, caption);
            int index;
            if ((caption.Owner is Node) && (index = nodes.IndexOf((Node)caption.Owner)) >= 0)
                xml.Add(new XAttribute("OwnerNode", index));
            else if ((caption.Owner is Link) && (index = links.IndexOf((Link)caption.Owner)) >= 0)
                xml.Add(new XAttribute("OwnerLink", index));
            xml.Add(new XAttribute("Dock", caption.Dock),
                new XAttribute("AnchorPositionOnLink", caption.AnchorPositionOnLink));
            return xml;
        }

        private static void AddContentItemXML(AddFlow addflow, XElement xml, ContentItem item)
        {
            xml.Add(new XAttribute("Left", item.Location.X),
                new XAttribute("Top", item.Location.Y),
                new XAttribute("Width", item.Size.Width),
                new XAttribute("Height", item.Size.Height));
            AddItemXML(addflow, xml, item);
            xml.Add(new XAttribute("RotationAngle", item.RotationAngle),
                new XAttribute("TextPosition", item.TextPosition),
                new XAttribute("ImagePosition", item.ImagePosition),
                new XAttribute("Image", FormatImage(item.Image)),
                new XAttribute("TextMargin", new ThicknessConverter().ConvertToInvariantString(item.TextMargin)),
                new XAttribute("ImageMargin", new ThicknessConverter().ConvertToInvariantString(item.ImageMargin)),
                new XAttribute("TextTrimming", item.TextTrimming),
                new XAttribute("IsXMoveable", item.IsXMoveable),
                new XAttribute("IsYMoveable", item.IsYMoveable),
                new XAttribute("IsXSizeable", item.IsXSizeable),
                new XAttribute("IsYSizeable", item.IsYSizeable),
                new XAttribute("IsEditable", item.IsEditable),
                new XAttribute("IsRotatable", item.IsRotatable),
                new XAttribute("IsClipContent", item.IsClipContent),
                new XAttribute("IsImageSizeFitContentArea", item.IsImageSizeFitContentArea),
                GetGeometryXML("Geometry", item.Geometry));
        }

        /// <summary>
        /// ZOrder is the item's index in Items; reading restores the relative order of the items
        /// read.
        /// </summary>
        private static void AddItemXML(AddFlow addflow, XElement xml, Item item)
        {
            xml.Add(new XAttribute("ZOrder", addflow.Items.IndexOf(item)),
                GetAttribute("Fill", FormatBrush(item.Fill)),
                GetAttribute("Stroke", FormatBrush(item.Stroke)),
                new XAttribute("StrokeThickness", item.StrokeThickness),
                item.DashStyle == null ? null : new XAttribute("Dashes", string.Join(" ", item.DashStyle.Dashes.Select(d => Format(d)))),
                item.DashStyle == null ? null : new XAttribute("DashOffset", item.DashStyle.Offset),
                GetAttribute("Foreground", FormatBrush(item.Foreground)),
                GetAttribute("FontFamily", item.FontFamily == null ? null : item.FontFamily.Source),
                new XAttribute("FontSize", item.FontSize),
                new XAttribute("FontStyle", new FontStyleConverter().ConvertToInvariantString(item.FontStyle)),
                new XAttribute("FontWeight", new FontWeightConverter().ConvertToInvariantString(item.FontWeight)),
                new XAttribute("FontStretch", new FontStretchConverter().ConvertToInvariantString(item.FontStretch)),
                new XAttribute("FontUnderline", item.FontUnderline),
                new XAttribute("FontStrikethrough", item.FontStrikethrough),
                new XAttribute("BackMode", item.BackMode),
                new XAttribute("IsSelectable", item.IsSelectable),
                new XAttribute("IsHitTestVisible", item.IsHitTestVisible),
                item.Text == null ? null : new XElement("Text", item.Text),
                item.Tooltip == null ? null : new XElement("Tooltip", item.Tooltip));
        }

        /// <summary>
        /// The geometry is written as path markup without its transform, which goes in a
        /// Transform attribute when it is not the identity. An empty element means no geometry.
        /// </summary>
        private static XElement GetGeometryXML(string name, Geometry geometry)
        {
            if (geometry == null)
                return new XElement(name);
            Geometry clone = geometry.Clone();
            clone.Transform = Transform.Identity;
            XElement xml = new XElement(name, PathGeometry.CreateFromGeometry(clone).ToString(CultureInfo.InvariantCulture));
            if (geometry.Transform != null && !geometry.Transform.Value.IsIdentity)
                xml.Add(new XAttribute("Transform", geometry.Transform.Value.ToString(CultureInfo.InvariantCulture)));
            return xml;
        }

        private static XAttribute GetAttribute(string name, string value)
        {
            return value == null ? null : new XAttribute(name, value);
        }

        /// <summary>
        /// A null brush is written as an empty string, an opaque SolidColorBrush as its colour
        /// and any other brush as XAML.
        /// </summary>
        private static string FormatBrush(Brush brush)
        {
            if (brush == null)
                return "";
            SolidColorBrush solidColorBrush = brush as SolidColorBrush;
            return solidColorBrush == null || solidColorBrush.Opacity != 1 ? XamlWriter.Save(brush) : solidColorBrush.Color.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A null image is written as an empty string, a BitmapImage read from a URI (the pages
        /// use pack URIs of the program's Images) as that URI and any other image as XAML.
        /// </summary>
        private static string FormatImage(ImageSource image)
        {
            if (image == null)
                return "";
            BitmapImage bitmapImage = image as BitmapImage;
            return bitmapImage == null || bitmapImage.UriSource == null ? XamlWriter.Save(image) : bitmapImage.UriSource.OriginalString;
        }

        /// <summary>
        /// Writes "x,y" pairs separated by spaces, for example "100,20 330,250";
        /// PointCollection.Parse reads them back.
        /// </summary>
        private static string Format(PointCollection points)
        {
            return string.Join(" ", points.Select(p => Format(p.X) + "," + Format(p.Y)));
        }

        private static string Format(double value)
        {
            return XmlConvert.ToString(value);
        }

        #endregion

        #region Load XML

        /// <summary>
        /// Nodes are added first, then links and captions, which refer to them by position. The
        /// items read are then restacked in their saved order, above the items already there.
        /// Returns the items added.
        /// </summary>
        private static List<Item> AddItems(AddFlow addflow, XElement root)
        {
            List<Node> nodes = new List<Node>();
            List<Link> links = new List<Link>();
            List<KeyValuePair<Item, int>> items = new List<KeyValuePair<Item, int>>();

            foreach (XElement xml in root.Elements("Nodes").Elements("Node"))
            {
                Node node = new Node(ReadDouble(xml, "Left"), ReadDouble(xml, "Top"), ReadDouble(xml, "Width"), ReadDouble(xml, "Height"), ReadText(xml, "Text"), addflow);
                ReadContentItem(xml, node);
                string s;
                if ((s = (string)xml.Attribute("InConnectionMode")) != null) node.InConnectionMode = ParseEnum<ConnectionMode>(s);
                if ((s = (string)xml.Attribute("OutConnectionMode")) != null) node.OutConnectionMode = ParseEnum<ConnectionMode>(s);
                if (xml.Attribute("IsInLinkable") != null) node.IsInLinkable = (bool)xml.Attribute("IsInLinkable");
                if (xml.Attribute("IsOutLinkable") != null) node.IsOutLinkable = (bool)xml.Attribute("IsOutLinkable");
                if ((s = ReadText(xml, "PinsLayout")) != null) node.PinsLayout = s.Length == 0 ? null : PointCollection.Parse(s);
                addflow.AddNode(node);
                nodes.Add(node);
                items.Add(new KeyValuePair<Item, int>(node, ReadZOrder(xml)));
            }

            foreach (XElement xml in root.Elements("Links").Elements("Link"))
            {
                int pinOrgIndex = xml.Attribute("PinOrgIndex") != null ? (int)xml.Attribute("PinOrgIndex") : -1;
                int pinDstIndex = xml.Attribute("PinDstIndex") != null ? (int)xml.Attribute("PinDstIndex") : -1;
                Link link = new Link(nodes[(int)xml.Attribute("Org")], nodes[(int)xml.Attribute("Dst")], pinOrgIndex, pinDstIndex, ReadText(xml, "Text"), addflow);
                ReadItem(xml, link);
                string s;
                if ((s = (string)xml.Attribute("LineStyle")) != null) link.LineStyle = ParseEnum<LineStyle>(s);
                if (xml.Attribute("RoundedCornerSize") != null) link.RoundedCornerSize = (double)xml.Attribute("RoundedCornerSize");
                if ((s = (string)xml.Attribute("TextPlacementMode")) != null) link.TextPlacementMode = ParseEnum<TextPlacementMode>(s);
                if (xml.Attribute("IsOrientedText") != null) link.IsOrientedText = (bool)xml.Attribute("IsOrientedText");
                if (xml.Attribute("IsStretchable") != null) link.IsStretchable = (bool)xml.Attribute("IsStretchable");
                if (xml.Element("ArrowGeometryDst") != null) link.ArrowGeometryDst = ParseGeometry(xml.Element("ArrowGeometryDst"));
                if (xml.Element("ArrowGeometryOrg") != null) link.ArrowGeometryOrg = ParseGeometry(xml.Element("ArrowGeometryOrg"));
                if (xml.Element("ArrowGeometryMid") != null) link.ArrowGeometryMid = ParseGeometry(xml.Element("ArrowGeometryMid"));
                addflow.AddLink(link);
                // AddLink routes the link; the saved route replaces it, without undo, as the
                // link tasks do.
                if ((s = ReadText(xml, "Points")) != null)
                {
                    link.Points.Clear();
                    foreach (Point p in PointCollection.Parse(s))
                    {
                        link.Points.Add(p);
                    }
                    addflow.NeedLayoutUpdate = true;
                    link.Refresh();
                }
                links.Add(link);
                items.Add(new KeyValuePair<Item, int>(link, ReadZOrder(xml)));
            }

            foreach (XElement xml in root.Elements("Captions").Elements("Caption"))
            {
                Item owner = null;
                if (xml.Attribute("OwnerNode") != null)
                    owner = nodes[(int)xml.Attribute("OwnerNode")];
                else if (xml.Attribute("OwnerLink") != null)
                    owner = links[(int)xml.Attribute("OwnerLink")];
                Caption caption = new Caption(ReadDouble(xml, "Left"), ReadDouble(xml, "Top"), ReadDouble(xml, "Width"), ReadDouble(xml, "Height"), ReadText(xml, "Text"), owner, addflow);
                ReadContentItem(xml, caption);
                string s;
                if ((s = (string)xml.Attribute("Dock")) != null) caption.Dock = ParseEnum<DockStyle>(s);
                if (xml.Attribute("AnchorPositionOnLink") != null) caption.AnchorPositionOnLink = (double)xml.Attribute("AnchorPositionOnLink");
                addflow.AddCaption(caption);
                items.Add(new KeyValuePair<Item, int>(caption, ReadZOrder(xml)));
            }

            // OrderBy is stable, so items without ZOrder stay in the order they were read, on top.
            List<Item> added = items.OrderBy(pair => pair.Value).Select(pair => pair.Key).ToList();
            int first = addflow.Items.Count - added.Count;
            for (int i = 0; i < added.Count; i++)
            {
                if (added[i].ZOrder != first + i)
                    added[i].ZOrder = first + i;
            }
            return added;
        }

        private static void ReadContentItem(XElement xml, ContentItem item)
        {
            ReadItem(xml, item);
            string s;
            if (xml.Attribute("RotationAngle") != null) item.RotationAngle = (double)xml.Attribute("RotationAngle");
            if ((s = (string)xml.Attribute("TextPosition")) != null) item.TextPosition = ParseEnum<TextPosition>(s);
            if ((s = (string)xml.Attribute("ImagePosition")) != null) item.ImagePosition = ParseEnum<ImagePosition>(s);
            if ((s = (string)xml.Attribute("Image")) != null) item.Image = s.Length == 0 ? null : s.StartsWith('<') ? (ImageSource)XamlReader.Parse(s, true) : new BitmapImage(new Uri(s));
            if ((s = (string)xml.Attribute("TextMargin")) != null) item.TextMargin = (Thickness)new ThicknessConverter().ConvertFromInvariantString(s);
            if ((s = (string)xml.Attribute("ImageMargin")) != null) item.ImageMargin = (Thickness)new ThicknessConverter().ConvertFromInvariantString(s);
            if ((s = (string)xml.Attribute("TextTrimming")) != null) item.TextTrimming = ParseEnum<TextTrimming>(s);
            if (xml.Attribute("IsXMoveable") != null) item.IsXMoveable = (bool)xml.Attribute("IsXMoveable");
            if (xml.Attribute("IsYMoveable") != null) item.IsYMoveable = (bool)xml.Attribute("IsYMoveable");
            if (xml.Attribute("IsXSizeable") != null) item.IsXSizeable = (bool)xml.Attribute("IsXSizeable");
            if (xml.Attribute("IsYSizeable") != null) item.IsYSizeable = (bool)xml.Attribute("IsYSizeable");
            if (xml.Attribute("IsEditable") != null) item.IsEditable = (bool)xml.Attribute("IsEditable");
            if (xml.Attribute("IsRotatable") != null) item.IsRotatable = (bool)xml.Attribute("IsRotatable");
            if (xml.Attribute("IsClipContent") != null) item.IsClipContent = (bool)xml.Attribute("IsClipContent");
            if (xml.Attribute("IsImageSizeFitContentArea") != null) item.IsImageSizeFitContentArea = (bool)xml.Attribute("IsImageSizeFitContentArea");
            if (xml.Element("Geometry") != null) item.Geometry = ParseGeometry(xml.Element("Geometry"));
        }

        /// <summary>
        /// Only the attributes present are read, so an item keeps its model's value for any
        /// property that was not written.
        /// </summary>
        private static void ReadItem(XElement xml, Item item)
        {
            string s;
            if ((s = (string)xml.Attribute("Fill")) != null) item.Fill = ParseBrush(s);
            if ((s = (string)xml.Attribute("Stroke")) != null) item.Stroke = ParseBrush(s);
            if (xml.Attribute("StrokeThickness") != null) item.StrokeThickness = (double)xml.Attribute("StrokeThickness");
            if ((s = (string)xml.Attribute("Dashes")) != null) item.DashStyle = new DashStyle(s.Length == 0 ? new DoubleCollection() : DoubleCollection.Parse(s), xml.Attribute("DashOffset") != null ? (double)xml.Attribute("DashOffset") : 0);
            if ((s = (string)xml.Attribute("Foreground")) != null) item.Foreground = ParseBrush(s);
            if ((s = (string)xml.Attribute("FontFamily")) != null) item.FontFamily = new FontFamily(s);
            if (xml.Attribute("FontSize") != null) item.FontSize = (double)xml.Attribute("FontSize");
            if ((s = (string)xml.Attribute("FontStyle")) != null) item.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString(s);
            if ((s = (string)xml.Attribute("FontWeight")) != null) item.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(s);
            if ((s = (string)xml.Attribute("FontStretch")) != null) item.FontStretch = (FontStretch)new FontStretchConverter().ConvertFromInvariantString(s);
            if (xml.Attribute("FontUnderline") != null) item.FontUnderline = (bool)xml.Attribute("FontUnderline");
            if (xml.Attribute("FontStrikethrough") != null) item.FontStrikethrough = (bool)xml.Attribute("FontStrikethrough");
            if ((s = (string)xml.Attribute("BackMode")) != null) item.BackMode = ParseEnum<BackMode>(s);
            if (xml.Attribute("IsSelectable") != null) item.IsSelectable = (bool)xml.Attribute("IsSelectable");
            if (xml.Attribute("IsHitTestVisible") != null) item.IsHitTestVisible = (bool)xml.Attribute("IsHitTestVisible");
            if ((s = ReadText(xml, "Tooltip")) != null) item.Tooltip = s;
        }

        private static int ReadZOrder(XElement xml)
        {
            return xml.Attribute("ZOrder") != null ? (int)xml.Attribute("ZOrder") : int.MaxValue;
        }

        private static double ReadDouble(XElement xml, string name)
        {
            return (double)xml.Attribute(name);
        }

        private static string ReadText(XElement xml, string name)
        {
            return (string)xml.Element(name);
        }

        private static T ParseEnum<T>(string s)
        {
            return (T)System.Enum.Parse(typeof(T), s, false);
        }

        /// <summary>
        /// Reads what FormatBrush writes. XAML text goes through WPF's restricted XAML reader, as
        /// the image text does in ReadContentItem.
        /// </summary>
        private static Brush ParseBrush(string s)
        {
            return s.Length == 0 ? null : s.StartsWith('<') ? (Brush)XamlReader.Parse(s, true) : new SolidColorBrush((Color)ColorConverter.ConvertFromString(s));
        }

        private static Geometry ParseGeometry(XElement xml)
        {
            if (xml.Value.Length == 0)
                return null;
            Geometry geometry = Geometry.Parse(xml.Value);
            if (xml.Attribute("Transform") != null)
            {
                if (geometry.IsFrozen)
                    geometry = geometry.Clone();
                geometry.Transform = new MatrixTransform(Matrix.Parse((string)xml.Attribute("Transform")));
            }
            return geometry;
        }

        #endregion
    }
}
