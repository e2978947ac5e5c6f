using System;

namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// 图片大小型态分类
    /// </summary>
    public enum ImageSizeTypes
    {
        /// <summary>
        /// 缩图
        /// </summary>
        thumbnail,
        /// <summary>
        /// 选择
        /// </summary>
        selection,
        /// <summary>
        /// 档案转换类
        /// </summary>
        transformation,
        //http://msdn.microsoft.com/en-us/library/live/hh243648.aspx
        full, normal, album
    }

    /// <summary>
    /// 照片大小资讯
    /// </summary>
    public class ImageSize
    {
        /// <summary>
        /// 高度
        /// </summary>
        public long height { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        public long width { get; set; }
        /// <summary>
        /// 取得图片的任何URL
        /// </summary>
        public string srouce { get; set; }
        /// <summary>
        /// 取得图片的任何URL
        /// </summary>
        public string source
        {
            get { return srouce; }
            set { srouce = value; }
        }
        /// <summary>
        /// 图片大小型态分类
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 取得影像大小类型
        /// </summary>
        public ImageSizeTypes SizeType
        {
            get
            {
                if (String.IsNullOrWhiteSpace(type)) return ImageSizeTypes.thumbnail;
                ImageSizeTypes fSizeType;
                if (Enum.TryParse<ImageSizeTypes>(type, out fSizeType)) return fSizeType;
                return ImageSizeTypes.thumbnail;
            }
        }
    }
}
