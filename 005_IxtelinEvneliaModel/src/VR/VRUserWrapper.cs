/*
 * Wraps a VRUser and records which product IDs that user owns. AddProduct skips an ID that is
 * already listed, so no ID is stored twice.
 */
namespace Ixtelin.Evnelia.Model.VR
{
    using global::System;
    using global::System.Runtime.CompilerServices;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using Ixtelin.VR;

    public class VRUserWrapper : VRModelWrapper
    {
        /// <summary>
        /// Read-only cast of the base model; null if the base holds something other than a VRUser.
        /// </summary>
        public VRUser Model
        {
            get { return base.Model as VRUser; }
        }

        public VRUserWrapper(VRUser user) : base(user)
        {
        }

        /// <summary>
        /// Duplicate IDs are ignored, which keeps the owned list unique.
        /// </summary>
        public void AddProduct(int id)
        {
            var owner = Model;

            if (owner.Products.Contains(id))
            {
                return;
            }

            owner.Products.Add(id);
        }

        public bool IsOwnedProduct(int id)
        {
            return Model.Products.Contains(id);
        }
    }
}
