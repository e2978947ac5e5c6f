/*
 * Records defragmentation actions, either running a defrag or adding a custom folder, in one list
 * and writes that list to Defrag.avro after each action. Both actions append a timestamped event
 * and then rewrite the whole accumulated list.
 */
namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    using Model.BigData;
    using Model.BigData.Interfaces;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Threading.Tasks;
    using Ixtelin.DCS;

    internal class DefragDetectModule : BaseDetectModule, IDefragDetectModule
    {
        private const string DefragAvroFileName = "Defrag.avro";
        private IList<Defrag> _defrags = new List<Defrag>();

        public override Task SerializeAvroDataToFileAync()
        {
            // With no events yet, nothing is written and no file is created.
            if (_defrags.Count == 0)
            {
                return Task.FromResult<object>(null);
            }

            var fullPath = Path.Combine(Directory, DefragAvroFileName);
            return dcsService.SerializeAvroDataToFileAync(_defrags, DCSService.Metas, fullPath);
        }

        /// <summary>
        /// Each call adds an event, even when the same action is repeated.
        /// </summary>
        public async void PerformDefrag()
        {
            _defrags.Add(new Defrag()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                DefragType = DefragActionTypes.PerformDefrag
            });

            await TrySerializeAvroDataToFileAync();
        }

        public async void AddCustomFolder()
        {
            _defrags.Add(new Defrag()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                DefragType = DefragActionTypes.AddedCustomFolder
            });

            await TrySerializeAvroDataToFileAync();
        }
    }
}
