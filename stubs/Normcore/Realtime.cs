// Stand-in for Normcore (Normal.Realtime) and its room server. Rooms live in this process: Connect joins the room
// of that name; Instantiate builds the prefab registered under its name for every client in the room, the creator's
// copy owning its views; each frame every client writes its copies' changed models through the models' own Write
// and the other clients' copies Read them; copies of an owned RealtimeTransform follow their owner.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Normal.Realtime
{
    public class Room
    {
        public readonly string name;
        internal readonly List<Realtime> clients = new List<Realtime>();
        internal readonly List<Replica> replicas = new List<Replica>();
        internal Room(string name) => this.name = name;
    }

    public class Realtime : MonoBehaviour
    {
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        static int clients;

        public struct InstantiateOptions
        {
            public bool ownedByClient;
            public bool preventOwnershipTakeover;
            public Realtime useInstance;
        }

        public event Action<Realtime> didConnectToRoom;
        public Room room { get; private set; }
        internal int clientID = -1;

        /// <summary>Host-facing: builds the prefab of this name, its root inactive as an asset's is.</summary>
        public static void RegisterPrefab(string prefabName, Func<GameObject> build) => prefabs[prefabName] = build;

        internal static void Reset()
        {
            prefabs.Clear();
            rooms.Clear();
            clients = 0;
        }

        /// <summary>
        /// Joins at once, creating the room if it is new, and fires didConnectToRoom before
        /// returning. Normcore's Connect instead reaches its server asynchronously and raises the
        /// event later.
        /// </summary>
        public void Connect(string roomName)
        {
            if (!rooms.TryGetValue(roomName, out var joined)) rooms[roomName] = joined = new Room(roomName);
            room = joined;
            clientID = clients++;
            foreach (var replica in room.replicas.ToList()) replica.AddCopy(this, false);
            room.clients.Add(this);
            didConnectToRoom?.Invoke(this);
        }

        /// <summary>
        /// destroyWhenOwnerOrLastClientLeaves is dropped here, and Spawn never reads
        /// preventOwnershipTakeover, so neither option has any effect, whereas Normcore honours
        /// both.
        /// </summary>
        public static GameObject Instantiate(string prefabName, bool ownedByClient, bool preventOwnershipTakeover, bool destroyWhenOwnerOrLastClientLeaves, Realtime useInstance) =>
            Instantiate(prefabName, new InstantiateOptions { ownedByClient = ownedByClient, preventOwnershipTakeover = preventOwnershipTakeover, useInstance = useInstance });

        public static GameObject Instantiate(string prefabName, InstantiateOptions options) => Spawn(prefabName, options, null);

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, InstantiateOptions options) =>
            Spawn(prefabName, options, t =>
            {
                t.position = position;
                t.rotation = rotation;
            });

        static GameObject Spawn(string prefabName, InstantiateOptions options, Action<Transform> place)
        {
            var build = prefabs[prefabName];
            var creator = options.useInstance;
            var replica = new Replica(() =>
            {
                var root = build();
                place?.Invoke(root.transform);
                return root;
            }, options.ownedByClient ? creator.clientID : -1);
            creator.room.replicas.Add(replica);
            var created = replica.AddCopy(creator, true);
            foreach (var client in creator.room.clients.Where(c => c != creator)) replica.AddCopy(client, false);
            return created;
        }

        void Update()
        {
            if (room != null)
                foreach (var replica in room.replicas) replica.Send(this);
        }
    }

    /// <summary>Who owns a view or transform: one per index, shared by all copies of a replica.</summary>
    internal sealed class Owner
    {
        public int clientID = -1;
    }

    /// <summary>What views and transforms share here: the client they are on and who owns them.</summary>
    public abstract class OwnedByClient : MonoBehaviour
    {
        internal Realtime realtime;
        internal Owner owner = new Owner();

        internal void Join(Realtime client, Owner shared)
        {
            realtime = client;
            owner = shared;
        }
    }

    /// <summary>One instantiated prefab and its copy on each client of the room.</summary>
    internal sealed class Replica
    {
        sealed class Copy
        {
            public Realtime client;
            public GameObject root;
            public RealtimeView[] views;
            public RealtimeTransform[] transforms;
            public IModelHolder[] models;
        }

        readonly Func<GameObject> build;
        readonly int creator;
        readonly List<Copy> copies = new List<Copy>();

        public Replica(Func<GameObject> build, int creator)
        {
            this.build = build;
            this.creator = creator;
        }

        public GameObject AddCopy(Realtime client, bool fresh)
        {
            var root = build();
            var first = copies.FirstOrDefault();
            if (first != null)
            {
                root.transform.localPosition = first.root.transform.localPosition;
                root.transform.localRotation = first.root.transform.localRotation;
            }
            var copy = new Copy
            {
                client = client,
                root = root,
                views = root.GetComponentsInChildren<RealtimeView>(true).ToArray(),
                transforms = root.GetComponentsInChildren<RealtimeTransform>(true).ToArray(),
                models = root.GetComponentsInChildren<IModelHolder>(true).ToArray(),
            };
            for (int i = 0; i < copy.views.Length; i++)
                copy.views[i].Join(client, first?.views[i].owner ?? new Owner { clientID = creator });
            for (int i = 0; i < copy.transforms.Length; i++)
                copy.transforms[i].Join(client, first?.transforms[i].owner ?? new Owner());
            root.SetActive(true);
            for (int i = 0; i < copy.models.Length; i++)
            {
                var model = copy.models[i].NewModel();
                model.isFreshModel = fresh;
                if (first != null) model.Deserialize(first.models[i].Model.Serialize(true));
                copy.models[i].Model = model;
            }
            copies.Add(copy);
            return root;
        }

        /// <summary>What the client changed on its copy goes to every other copy.</summary>
        public void Send(Realtime client)
        {
            var mine = copies.Find(c => c.client == client);
            if (mine == null || !mine.root) return;
            var others = copies.Where(c => c != mine && c.root).ToList();
            for (int i = 0; i < mine.models.Length; i++)
            {
                var changes = mine.models[i].Model.Serialize(false);
                if (changes != null) others.ForEach(c => c.models[i].Model.Deserialize(changes));
            }
            for (int i = 0; i < mine.transforms.Length; i++)
            {
                var source = mine.transforms[i];
                if (!source.enabled || source.owner.clientID != client.clientID) continue;
                foreach (var c in others)
                {
                    c.transforms[i].transform.localPosition = source.transform.localPosition;
                    c.transforms[i].transform.localRotation = source.transform.localRotation;
                }
            }
        }
    }

    public class RealtimeView : OwnedByClient
    {
        public bool isOwnedLocallySelf => realtime != null && owner.clientID == realtime.clientID;

        public bool isOwnedLocallyInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<RealtimeView>()?.isOwnedLocallySelf == true) return true;
                return false;
            }
        }
    }

    public class RealtimeTransform : OwnedByClient
    {
        public void RequestOwnership()
        {
            // Takes ownership at once and unconditionally. In Normcore the request goes to the
            // server, which can refuse it.
            if (realtime != null) owner.clientID = realtime.clientID;
        }
    }

    public class RealtimeAvatarVoice : MonoBehaviour
    {
        /// <summary>The microphone's level, 0 to 1: a device's reading, so the host sets it.</summary>
        public float voiceVolume;
    }

    internal interface IModelHolder
    {
        RealtimeModel Model { get; set; }
        RealtimeModel NewModel();
    }

    public abstract class RealtimeComponent<TModel> : MonoBehaviour, IModelHolder where TModel : RealtimeModel, new()
    {
        TModel _model;

        public TModel model
        {
            get => _model;
            set
            {
                var previous = _model;
                _model = value;
                OnRealtimeModelReplaced(previous, value);
            }
        }

        protected virtual void OnRealtimeModelReplaced(TModel previousModel, TModel currentModel) { }

        RealtimeModel IModelHolder.Model { get => _model; set => model = (TModel)value; }
        RealtimeModel IModelHolder.NewModel() => new TModel();
    }
}
