// Stand-in for Unity's LayerMask: only the members the game calls.
namespace UnityEngine
{
    // Layer names come from one fixed table: Unity's built-in layers at 0, 1, 2, 4 and 5, then the
    // game's own layers from 8 on in alphabetical order.
    [System.Serializable]
    public partial struct LayerMask
    {
        private static readonly string[] LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "BuildClickZone",       // 8
            "ClickZone",            // 9
            "CoverZone",            // 10
            "DestroyableCover",     // 11
            "FindTeam1",            // 12
            "FindTeam1AndSoldier",  // 13
            "FindTeam2",            // 14
            "FindTeam2AndSoldier",  // 15
            "Team1AZ",              // 16
            "Team1AZSoldier",       // 17
            "Team2AZ",              // 18
            "Team2AZSoldier",       // 19
        };

        // The layer collision matrix, which Unity keeps in the project's settings (not shipped): each Find layer,
        // then the team layers it meets; it meets no other of the Find and team layers (12 to 19), so neither
        // another Find layer nor the other team's units. Every other pair meets, as in Unity's default matrix.
        private static readonly string[][] FindLayerMeets =
        {
            new[] { "FindTeam1", "Team1AZ" },
            new[] { "FindTeam1AndSoldier", "Team1AZ", "Team1AZSoldier" },
            new[] { "FindTeam2", "Team2AZ" },
            new[] { "FindTeam2AndSoldier", "Team2AZ", "Team2AZSoldier" },
        };

        // Whether colliders on the two layers meet in trigger callbacks: worked out once, as physics asks it for every pair.
        private static readonly bool[,] layersMeet = MeetingLayers();

        internal static bool LayersMeet(int a, int b) => layersMeet[a, b];

        private static bool[,] MeetingLayers()
        {
            var meets = new bool[32, 32];
            for (int a = 0; a < 32; a++)
                for (int b = 0; b < 32; b++)
                    meets[a, b] = FindLayerAllows(a, b) && FindLayerAllows(b, a);
            return meets;
        }

        private static bool FindLayerAllows(int find, int other)
        {
            if (other < NameToLayer("FindTeam1") || other > NameToLayer("Team2AZSoldier"))
                return true;
            foreach (string[] row in FindLayerMeets)
                if (NameToLayer(row[0]) == find)
                    return System.Array.IndexOf(row, LayerNames[other], 1) != -1;
            return true;
        }

        private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // The layer index of the name, or -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
                return -1;
            for (int i = 0; i < LayerNames.Length; i++)
            {
                if (LayerNames[i] == layerName)
                    return i;
            }
            return -1;
        }

        // A mask with one bit set per known name; unknown names add nothing.
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
                throw new System.ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
