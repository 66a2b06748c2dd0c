/*
 * Mesh effect that widens letter spacing on a sibling Text. ModifyMesh splits the text on newlines
 * into Line ranges and shifts the k-th character of each line right by k × _textSpacing, leaving
 * the first character in place. It then writes the moved corners back into the VertexHelper.
 */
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
                // Every line before the last, and a lone single line, counts one extra character
                // for its newline; for example, "ab\ncd" gives Line(0,3) for 0–17 and Line(18,2)
                // for 18–29.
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
            for (int vertexIndex = line_list[i].StartVertexIndex+6; vertexIndex <= line_list[i].EndVertexIndex; vertexIndex++)
            {
                if (vertexIndex < 0 || vertexIndex >= vertexlist.Count)
                    continue;

                UIVertex uiVertex = vertexlist[vertexIndex];
                uiVertex.position += new Vector3(_textSpacing * ((vertexIndex - line_list[i].StartVertexIndex) / 6), 0, 0);
                vertexlist[vertexIndex] = uiVertex;

                // Each quad appears in the stream as corners 0,1,2 then 2,3,0, so stream slots 0–2
                // map to corners 0–2 and slot 4 to corner 3; for example, stream index 10 writes
                // quad vertex 7.
                if (vertexIndex % 6 <= 2)
                {
                    vh.SetUIVertex(uiVertex, vertexIndex / 6 * 4 + vertexIndex % 6);
                }
                if (vertexIndex % 6 == 4)
                {
                    vh.SetUIVertex(uiVertex, vertexIndex / 6 * 4 + vertexIndex % 6 - 1);
                }
            }
        }
    }
}
