/*
 * Declares two stdcall imports from VideoEditor.dll that take video file paths.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.ImportLibrary.Native
{
    /// <summary>
    /// No CharSet is given, so the path strings marshal as ANSI in the system code page, unlike the
    /// UTF-16 strings in the other import classes.
    /// </summary>
    public class VideoEditorController
    {
        /// <summary>
        /// 获取视频缩略图
        /// </summary>
        /// <param name="videoFullPath">视频文件路径</param>
        /// <param name="thumbnailFullPath">缩略图文件路径</param>
        [DllImport("VideoEditor.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 GetVideoThumbnailEx(string videoFullPath, string thumbnailFullPath);

        /// <summary>
        /// 获取视频时长
        /// </summary>
        /// <param name="videoFullPath">视频文件路径</param>
        [DllImport("VideoEditor.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 GetVideoDurationEx(string videoFullPath);
    }
}
