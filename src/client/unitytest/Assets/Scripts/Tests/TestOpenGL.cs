/*
 * After its camera finishes rendering, draws debug shapes in GL immediate mode. These are a unit
 * square in the z=0 world plane, a line from the world origin to the mouse point on Camera.main's
 * near plane, and two screen-space triangles. One hidden line material, built from inline shader
 * source, is created on first use and kept static, so all instances share it.
 */
using UnityEngine;

public class TestOpenGL : MonoBehaviour 
{
	public bool onPostRender = true;
	
	private static Material lineMaterial;
	
	private static void CreateLineMaterial() 
	{
		if (!lineMaterial)
		{
			// The inline shader blends by source alpha with depth writes and culling off, so the
			// half-alpha colours below draw see-through on both sides.
			lineMaterial = new Material("Shader \"Lines/Colored Blended\" {SubShader { Pass {     Blend SrcAlpha OneMinusSrcAlpha     ZWrite Off Cull Off Fog { Mode Off }     BindChannels {      Bind \"vertex\", vertex Bind \"color\", color }} } }");
			// Hidden and not saved, so the generated material is neither shown in the hierarchy
			// nor written to the scene.
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	// Will be called after all regular rendering is done
	private void OnPostRender()
	{
		if(onPostRender)
		{
		    CreateLineMaterial();
		    
		    Vector3 v =  Input.mousePosition;
		    // Dividing by the screen size gives viewport 0..1 coordinates; the near clip plane
		    // distance is used as depth.
		    v = new Vector3(v.x/Screen.width, v.y/Screen.height, Camera.main.nearClipPlane);
		    v = Camera.main.ViewportToWorldPoint(v);
		    
		    // Apply the line material
		    lineMaterial.SetPass(0);
		    
		    // Draw lines
		    GL.Begin(GL.LINES);
		    // GL.LINES takes vertices in pairs: white draws the two horizontal edges and black the
		    // two vertical edges plus the line to the mouse.
		    GL.Color (new Color(1,1,1,0.5f));
		    GL.Vertex3(0.0f, 0.0f, 0.0f);
		    GL.Vertex3(1.0f, 0.0f, 0.0f);
		    
		    GL.Vertex3(0.0f, 1.0f, 0.0f);
		    GL.Vertex3(1.0f, 1.0f, 0.0f);
		   
		    GL.Color (new Color(0,0,0,0.5f));
		    GL.Vertex3(0.0f, 0.0f, 0.0f);
		    GL.Vertex3(0.0f, 1.0f, 0.0f);
		    
		    GL.Vertex3(1.0f, 0.0f, 0.0f);
		    GL.Vertex3(1.0f, 1.0f, 0.0f);
		    
		    GL.Vertex3(0.0f, 0.0f, 0.0f);
		    GL.Vertex3(v.x, v.y, v.z);
		    GL.End();
		    
		    GL.PushMatrix();
		    
		    // After LoadOrtho, x and y run 0..1 across the screen, so these triangle vertices are
		    // screen fractions; PushMatrix and PopMatrix restore the previous matrices afterwards.
		    GL.LoadOrtho();
		    
		    GL.Color(Color.red);
		    // GL.TRIANGLES takes vertices in threes, so the red and yellow triangles are drawn
		    // separately.
		    GL.Begin(GL.TRIANGLES);
		    GL.Vertex3(0.25f, 0.1351f, 0);
		    GL.Vertex3(0.25f, 0.3f, 0);
		    
		    GL.Vertex3(0.5f, 0.3f, 0);
		    
		    GL.Color(Color.yellow);
		    
		    GL.Vertex3(0.5f, 0.25f, -1);
		    GL.Vertex3(0.5f, 0.1351f, -1);
		    
		    GL.Vertex3(0.1f, 0.25f, -1);
		    GL.End();
		   
		    
		    GL.PopMatrix();
		}
	}
}
