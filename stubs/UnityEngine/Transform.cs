// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and positions, without
// rotation (world position = parent's position + localPosition x parent's scale).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        [SerializeField] private Quaternion m_Rotation = Quaternion.identity;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Quaternion rotation { get { return m_Rotation; } set { m_Rotation = value; } }

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + Vector3.Scale(localPosition, parent.lossyScale); }
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 scale = parent.lossyScale, offset = value - parent.position;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        /// <summary>Keeps the world position, or the local one when worldPositionStays is false.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.Wake(gameObject);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
    }

    public class RectTransform : Transform
    {
        /// <summary>The stand-in's own: the size the rect is made of, centred on the pivot.</summary>
        public Vector2 sizeDelta;
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
