/*
 * Describes one save location as a bindable object with six string fields, each set through the
 * base class Set helper with a property expression. It can be built from its parts, parsed from an
 * XML fragment, written back to such a fragment by ToString, or cloned. The parser and ToString
 * use the same element names, so the output of one feeds the other.
 */
#region Using Directives

using System;
using System.Xml.Linq;
using Ixtelin.WPF.Library;


#endregion

namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 游戏存档的路径信息
    /// 路径样例：currentUser/ghost3/save.dat
    /// SpecialPath:  currentUser
    /// Path:         ghost3/save.dat
    /// FullPath:     C:\users\&lt;用户名&gt;\Documents\ghost3\save.data
    /// </summary>
    public class GameSavePathInfo : ObservableObject, ICloneable
    {

        private string _specialPath = null;
        private string _path = null;
        private string _absoluteSpecialPath = null;
        private string _fullPath = null;
        private string _definedFileds = null;
        private string _excludedFiles = null;
        

        /// <summary>
        /// 特殊路径
        /// 为空时，path将直接用作相对于Kel/SaveGames/GameName目录的路径
        /// </summary>
        public string SpecialPath { 
            get{ return _specialPath; } 
            set { Set(() => SpecialPath, ref _specialPath, value); }
        }
        /// <summary>
        /// 存档目录的相对路径
        /// _fullPath规则变化，_path对应的路径也需要相应调整
        /// </summary>
        public string Path { 
            get { return _path; } 
            set { Set(() => Path, ref _path, value); }
        }

        /// <summary>
        /// 由SpecialPath对应的绝对路径
        /// </summary>
        public string AbsoluteSpecialPath
        {
            get { return _absoluteSpecialPath; }
            set { Set(() => AbsoluteSpecialPath, ref _absoluteSpecialPath, value); }
        }

        /// <summary>
        /// 存档目录的完整路径
        /// </summary>
        public string FullPath { 
            get { return _fullPath; } 
            set { Set(() => FullPath, ref _fullPath, value); }
        }

        /// <summary>
        /// 仅监测特定文件作为存档
        /// </summary>
        public string DefinedFiles
        {
            get { return _definedFileds; }
            set { Set(() => DefinedFiles, ref _definedFileds, value); }
        }

        /// <summary>
        /// 不对制定类型的文件进行存档检查
        /// </summary>
        public string ExcludedFiles
        {
            get { return _excludedFiles; }
            set { Set(() => ExcludedFiles, ref _excludedFiles, value); }
        }

        public GameSavePathInfo()
        {
        }

        public GameSavePathInfo(string specialPath, string path, string fullPath, string absoluteSpecialPath)
        {
            this.SpecialPath = specialPath;
            this.Path = path;
            this.FullPath = fullPath;
            this.AbsoluteSpecialPath = absoluteSpecialPath;
        }

        /// <summary>
        /// Expects a single root element. Absent child elements come back as null, because the
        /// string cast of a missing element yields null. A malformed string makes XElement.Parse
        /// throw.
        /// </summary>
        public GameSavePathInfo(string xmlElement)
        {
            var element = XElement.Parse(xmlElement);
            this.SpecialPath = (string)element.Element("SpecialPath");
            this.Path = (string)element.Element("Path");
            this.FullPath = (string)element.Element("FullPath");
            this.AbsoluteSpecialPath = (string)element.Element("AbsoluteSpecialPath");
            this.DefinedFiles = (string)element.Element("DefinedFiles");
            this.ExcludedFiles = (string)element.Element("ExcludedFiles");
        }

        /// <summary>
        /// 导出属性信息
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // SpecialPath, Path, FullPath and AbsoluteSpecialPath are always written. A null one
            // becomes an empty element, which parses back as an empty string rather than null.
            // DefinedFiles and ExcludedFiles are left out when null, since null content is
            // skipped, and so they parse back as null. For example, a null SpecialPath with Path
            // ghost3/save.dat gives an empty SpecialPath element and a Path element holding
            // ghost3/save.dat.
            XElement element = new XElement("GameSavePathInfo", new XElement("SpecialPath", this.SpecialPath),
                                                 new XElement("Path", this.Path),
                                                 new XElement("FullPath", this.FullPath),
                                                 new XElement("AbsoluteSpecialPath", this.AbsoluteSpecialPath),
                                                 this.DefinedFiles == null ? null : new XElement("DefinedFiles", this.DefinedFiles),
                                                 this.ExcludedFiles == null ? null : new XElement("ExcludedFiles", this.ExcludedFiles));
            return element.ToString();
        }


        /// <summary>
        /// Copies the four path strings through the matching constructor, then the two file
        /// filters; strings are immutable, so the copy is independent of the source.
        /// </summary>
        public object Clone()
        {
            GameSavePathInfo gspi = new GameSavePathInfo(this.SpecialPath, this.Path, this.FullPath, this.AbsoluteSpecialPath);
            gspi.DefinedFiles = this.DefinedFiles;
            gspi.ExcludedFiles = this.ExcludedFiles;
            return gspi;
        }
    }


   
}
