// Stand-in for the Unity engine (UnityEngine), which cannot run here. Nothing is drawn: a renderer
// only has bounds, a unit quad scaled by lossyScale, or the box of the object's TextMesh in a
// fixed-width font (each character characterSize/2 wide, each line characterSize high).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
		}

		public bool HasProperty(string propertyName)
		{
			return floats.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float value;
			floats.TryGetValue(propertyName, out value);
			return value;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material m_Material;

		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material();
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		public Bounds bounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				if (text != null)
				{
					return text.GetBounds();
				}
				return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, new Vector3(1, 1, 0)));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight,
	}

	public class TextMesh : Component
	{
		public string text = "";
		public TextAlignment alignment = TextAlignment.Left;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public float characterSize = 1;

		internal Bounds GetBounds()
		{
			string[] lines = (text ?? "").Split('\n');
			int columns = 0;
			foreach (string line in lines)
			{
				columns = Math.Max(columns, line.TrimEnd('\r').Length);
			}
			if (columns == 0)
			{
				return new Bounds(transform.position, Vector3.zero);
			}
			float w = columns * characterSize / 2;
			float h = lines.Length * characterSize;
			int column = (int)anchor % 3;
			int row = (int)anchor / 3;
			// Offset of the box centre from the pivot: left anchors start at the pivot, upper
			// anchors hang below it.
			Vector3 offset = new Vector3((1 - column) * w / 2, (row - 1) * h / 2, 0);
			Vector3 scale = transform.lossyScale;
			return new Bounds(transform.position + Vector3.Scale(scale, offset), Vector3.Scale(scale, new Vector3(w, h, 0)));
		}
	}
}
