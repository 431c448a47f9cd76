// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a parent link and child list on each transform and derives world position, rotation
    /// and scale by walking up the parent chain. SetParent relinks a node, optionally keeps its
    /// world pose, and reports activity changes to Player. ReplaceWith moves a node's local values
    /// and links onto a new transform.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void ReplaceWith(Transform p_new)
        {
            p_new.Attach(gameObject);
            p_new.localPosition = localPosition; p_new.localRotation = localRotation; p_new.localScale = localScale;
            p_new.m_parent = m_parent;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = p_new;
            foreach (Transform c in m_children) { c.m_parent = p_new; p_new.m_children.Add(c); }
            gameObject.transform = p_new;
        }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int p_index) => m_children[p_index];
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
        public Transform Find(string p_path)
        {
            Transform t = this;
            foreach (string part in p_path.Split('/')) { t = t.m_children.Find(c => c.gameObject.name == part); if (t == null) break; }
            return t;
        }

        public void SetParent(Transform p_parent, bool p_worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = p_parent;
            p_parent?.m_children.Add(this);
            if (p_worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p_parent != null ? p_parent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Player.ActiveChanged(gameObject, gameObject.activeInHierarchy);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        public void SetPositionAndRotation(Vector3 p_pos, Quaternion p_rot) { position = p_pos; rotation = p_rot; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Rotate(Vector3 p_euler, Space p_space = Space.Self)
        {
            Quaternion q = Quaternion.Euler(p_euler);
            if (p_space == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 p_axis, float p_angle, Space p_space = Space.Self) => Rotate((Quaternion.AngleAxis(p_angle, p_axis)).eulerAngles, p_space);
        public void LookAt(Vector3 p_target) => LookAt(p_target, Vector3.up);
        public void LookAt(Vector3 p_target, Vector3 p_up) { Vector3 f = p_target - position; if (f.sqrMagnitude > 0) rotation = Quaternion.LookRotation(f, p_up); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// These are plain stored fields in this stub. In Unity they are computed from the anchors,
        /// sizeDelta and pivot, and setting them resizes the rectangle.
        /// </summary>
        public Vector2 offsetMin, offsetMax;
        /// <summary>
        /// This stub maps it straight onto localPosition x and y. In Unity it is the pivot's offset
        /// from the anchor reference point, so the two agree only for some anchor settings.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
}
