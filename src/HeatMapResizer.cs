/*
 * Resizes heat map byte arrays on a background task. Callers enqueue a ResizeRequest, and a single
 * worker loop started by Initialize takes requests in arrival order. The worker builds the resized
 * array and passes it to the request's callback from the worker task. Requests added before
 * Initialize runs wait in the queue until the worker starts.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

public static class HeatMapResizer {

    private static readonly BlockingCollection<ResizeRequest> resizeQueue = new BlockingCollection<ResizeRequest>();
    
    public static void Initialize() {
        TaskManager.RunTask(ResizerUpdater, "ResizerUpdater");
    }

    public static void RequestReize(ResizeRequest request) {
        // Passing the cancellation token makes Add throw once cancellation has been requested.
        resizeQueue.Add(request, TaskManager.Token);
    }

    private static void ResizerUpdater() {
        try {
            while (!TaskManager.IsCancellationRequested) {
                // Take blocks until a request arrives and throws when the token is cancelled. The
                // outer catch swallows that exception, which ends the loop.
                ResizeRequest request = resizeQueue.Take(TaskManager.Token);
                ResizeResult result = new ResizeResult {
                    resizedArray = ResizeMap(request)
                };
                try {
                    request.callback.Invoke(result);
                } catch (Exception ex) {
                    Debug.Log(ex + " " + ex.StackTrace);
                }
            }
        } catch {
            //Nothing.
        }
 
    }

    private static byte[] ResizeMap(ResizeRequest request) {
        // A zero-length array also stands for a zero size, empty input or a thrown error, so
        // callbacks must handle empty results.
        if (request.resolution < 1) return new byte[0];
        try {
            // originalSize packs the width, the height and the number of agent layers into x, y
            // and z.
            int originalWidth = (int)request.originalSize.x, originalHeight = (int)request.originalSize.y, agentTypes = (int)request.originalSize.z;
            if (originalWidth == 0 || originalHeight == 0 || agentTypes == 0 || request.originalArray.Length == 0) {
                return new byte[0];
            }
            byte[] result = new byte[request.resolution * request.resolution * agentTypes];
            int resolution = request.resolution;
            // Nearest-cell mapping. For example, a map 200 wide resized to 50 gives xFactor 0.25,
            // so source x 0 to 3 all land on target 0. When enlarging, target cells between mapped
            // cells stay 0.
            float xFactor = resolution / (float)originalWidth, yFactor = resolution / (float)originalHeight;
            for (int x = 0; x < originalWidth; x++) {
                for (int y = 0; y < originalHeight; y++) {
                    for (int value = 0; value < agentTypes; value++) {
                        byte originalHeatValue = request.originalArray[Utils.To1D(x, y, value, originalWidth, originalHeight)];
                        if (originalHeatValue <= 0) continue;
                        int newHeatMapX = (int)Utils.Clamp(xFactor * x, 0, resolution - 1);
                        int newHeatMapY = (int)Utils.Clamp(yFactor * y, 0, resolution - 1);
                        // Several source cells sum into one byte, saturating at 255 so heavy areas
                        // do not wrap around.
                        int targetIndex = Utils.To1D(newHeatMapX, newHeatMapY, value, resolution, resolution);
                        result[targetIndex] = (byte)Math.Min(255, result[targetIndex] + originalHeatValue);
                    }
                }
            }
            return result;
        } catch (Exception ex) {
            Debug.Log(ex + " " + ex.StackTrace);
            return new byte[0];
        }
    }
}
