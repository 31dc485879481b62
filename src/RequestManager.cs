/*
 * Queues path requests and runs them through PathFinding one at a time, first in first out.
 * RequestPath reaches the queue through a static instance set in Awake. isProcessing holds back
 * new searches until FinishedProcessing delivers the current result and starts the next request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RequestManager : MonoBehaviour
{
    private readonly Queue<PathRequest> requestQueue = new Queue<PathRequest>();
    
    private PathRequest currentRequest;
    
    private static RequestManager instance;
    private PathFinding pathFinding;

    private bool isProcessing;

    private void Awake()
    {
        instance = this;
        pathFinding = GetComponent<PathFinding>();
    }

    public static void RequestPath(Vector3 pathStart, Vector3 pathEnd, Action<Vector3[], bool> callback)
    {
        var newRequest = new PathRequest(pathStart, pathEnd, callback);
        instance.requestQueue.Enqueue(newRequest);
        instance.TryProcessNext();
    }

    private void TryProcessNext()
    {
        if (!isProcessing && requestQueue.Count > 0)
        {
            currentRequest = requestQueue.Dequeue();
            isProcessing = true;
            pathFinding.StartPath(currentRequest.pathStart, currentRequest.pathEnd);
        }
    }

    public void FinishedProcessing(Vector3[] path, bool success)
    {
        // The callback runs before isProcessing clears, so a request made inside it is queued and
        // started right after.
        currentRequest.callback(path, success);
        isProcessing = false;
        TryProcessNext();
    }

    private struct PathRequest
    {
        public Vector3 pathStart;
        public Vector3 pathEnd;
        public Action<Vector3[], bool> callback;

        public PathRequest(Vector3 pathStart, Vector3 pathEnd, Action<Vector3[], bool> callback)
        {
            this.pathStart = pathStart;
            this.pathEnd = pathEnd;
            this.callback = callback;
        }
    }
}
