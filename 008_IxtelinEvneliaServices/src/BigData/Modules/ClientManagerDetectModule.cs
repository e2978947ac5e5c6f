/*
 * Logs game-client install and cancel actions by client name and timestamp, appending them to one
 * list. After each action it awaits the inherited TrySerializeAvroDataToFileAync.
 * SerializeAvroDataToFileAync writes the list to ClientManager.avro only when the list holds
 * records.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services.BigData;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    using ClientManager = Ixtelin.Evnelia.Model.BigData.ClientManager;

    class ClientManagerDetectModule : BaseDetectModule, IClientManagerDetectModule
    {
        /// <summary>
        /// Despite its name, this is a bare file name; it is joined with the module directory at
        /// write time.
        /// </summary>
        private const string ClientManagerDataFilePath = "ClientManager.avro";
        IList<ClientManager> models = new List<ClientManager>();
        public override async Task SerializeAvroDataToFileAync()
        {
            if (models.Count > 0)
            {
                var avroDataFilePath = Path.Combine(Directory, ClientManagerDataFilePath);
                await dcsService.SerializeAvroDataToFileAync(models, DCSService.Metas, avroDataFilePath);
            }
        }

        public async void Install(string name)
        {
            models.Add(new ClientManager()
            {
                ActionType = ClientManagerActionTypes.Install,
                Name = name,
                Timestamp = DCSFormater.GetUtcNow()
            });
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Works the same way as Install but is tagged Cancel; records from both methods share the
        /// list in call order.
        /// </summary>
        public async void Cancel(string name)
        {
            models.Add(new ClientManager()
            {
                ActionType = ClientManagerActionTypes.Cancel,
                Name = name,
                Timestamp = DCSFormater.GetUtcNow()
            });
            await TrySerializeAvroDataToFileAync();
        }
    }
}
