/*
 * Builds a grid of line renderers across the square from -10 to 10 once in Start. Each line is
 * sampled at numPositions points, and every point is moved toward or away from each star effector
 * by an inverse-square amount capped at maxForce. This bends the grid around the stars.
 */
using System;
using UnityEngine;

public class GridLineDrawing : MonoBehaviour
{
    public PointEffector2D[] Stars;
    public int numLines, numPositions;
    public GameObject spaceLinePrefab;
    public float maxForce;
    private float minX, maxX, minY, maxY;
    // Start is called before the first frame update
    void Start()
    {
        (minX, minY) = (-10, -10);
        (maxX, maxY) = (10, 10);
        // With numLines = 10 the spacing is 2 units, and the inclusive loop gives 11 lines per
        // axis, though float rounding can drop the last one.
        float distX = (maxX - minX) / numLines;
        float distY = (maxY - minY) / numLines;
        for (float x = minX; x <= maxX; x += distX)
        {
            Vector2 line_start = new Vector2(x, minY);
            Vector2 line_end = new Vector2(x, maxY);
            GameObject go = Instantiate(spaceLinePrefab, transform);
            LineRenderer lineRenderer = go.GetComponent<LineRenderer>();
            setLinerendererPositions(lineRenderer, line_start, line_end);
        }
        for (float y = minY; y <= maxY; y += distY)
        {
            Vector2 line_start = new Vector2(minX, y);
            Vector2 line_end = new Vector2(maxX, y);
            GameObject go = Instantiate(spaceLinePrefab, transform);
            LineRenderer lineRenderer = go.GetComponent<LineRenderer>();
            setLinerendererPositions(lineRenderer, line_start, line_end);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void setLinerendererPositions(LineRenderer lineRenderer, Vector2 start, Vector2 end)
    {
        
        lineRenderer.positionCount = numPositions;
        for (int i = 0; i < numPositions; i++)
        {
            // t runs from 0 to (n-1)/n, so the end point itself is never sampled; for numPositions
            // = 4, t is 0, 0.25, 0.5 and 0.75.
            float t = (float)i / numPositions;
            Vector2 origPoint = Vector2.Lerp(start, end, t);
            Vector2 totalForce = new Vector2();
            foreach (var star in Stars)
            {
                Vector2 dir = (Vector2)star.transform.position - origPoint;
                // A negative forceMagnitude gives a positive force, which moves the point toward
                // the star; a positive one pushes it away. At distance 2 the size is 0.5/4 =
                // 0.125.
                float force = 0.5f / (dir.magnitude * dir.magnitude * -Math.Sign(star.forceMagnitude));
                // Caps each star's pull at maxForce while keeping its direction.
                dir = dir.normalized * Math.Min(maxForce, Math.Abs(force)) * Math.Sign(force);
                totalForce += dir;
            }
            lineRenderer.SetPosition(i, origPoint + totalForce);
        }
    }
}
