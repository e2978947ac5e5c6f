/*
 * Builds a fixed sample list of two Video and nine Screenshot objects for a horizontal media
 * gallery, all sharing one thumbnail path. The list is typed as object so it can hold both item
 * kinds in a single sequence. Nothing else is added to or removed from it.
 */
using Ixtelin.Evnelia.ViewModel.VR;
using System;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.View.VR.Controls
{
    public class ProductMediaGalleryHorizontalModel : List<Object>
    {
        public ProductMediaGalleryHorizontalModel()
        {
            // Every item reuses this local file path as its Thumbnail string.
            string defaultImageUri = "C:\\Windows\\Web\\Wallpaper\\Theme2\\img8.jpg";
            this.AddRange(
                new object[]
                {
                    new Ixtelin.VR.Video(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Video(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri },
                    new Ixtelin.VR.Screenshot(){ Thumbnail = defaultImageUri }
                }
                );
        }
    }
}
