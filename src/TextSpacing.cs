using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect 
{
    public float _textSpacing = 1;

    public override void ModifyMesh(VertexHelper vh)
    {
        if(!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }
        var text=GetComponent<Text>();
        if(text==null)
        {
            Debug.LogError("Missing Text component");
            return;
        }
        List<UIVertex> vertexlist = new List<UIVertex>();
        vh.GetUIVertexStream(vertexlist);



        string[] lines = text.text.Split('\n');
        Line[] line_list = new Line[lines.Length];
        for (int i = 0; i < line_list.Length; i++)
        {
            if (i == 0)
            {
                line_list[i] = new Line(0, lines[i].Length + 1);
            }
            else if (i > 0 && i < line_list.Length - 1)
            {
                line_list[i] = new Line(line_list[i - 1].EndVertexIndex + 1, lines[i].Length + 1);
            }
            else
            {
                line_list[i] = new Line(line_list[i - 1].EndVertexIndex + 1, lines[i].Length);
            }
        }
        for (int i = 0; i < line_list.Length; i++)
        {
            for (int m_Count = line_list[i].StartVertexIndex+6; m_Count <= line_list[i].EndVertexIndex; m_Count++)
            {
                if (m_Count < 0 || m_Count >= vertexlist.Count)
                    continue;

                UIVertex uiVertex = vertexlist[m_Count];
                uiVertex.position += new Vector3(_textSpacing * ((m_Count - line_list[i].StartVertexIndex) / 6), 0, 0);
                vertexlist[m_Count] = uiVertex;

                if (m_Count % 6 <= 2)
                {
                    vh.SetUIVertex(uiVertex, m_Count / 6 * 4 + m_Count % 6);
                }
                if (m_Count % 6 == 4)
                {
                    vh.SetUIVertex(uiVertex, m_Count / 6 * 4 + m_Count % 6 - 1);
                }
            }
        }
    }
}
