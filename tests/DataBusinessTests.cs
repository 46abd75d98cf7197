/*
 * Checks that business and product JSON written under a temporary data root is queued, loaded by
 * coroutine and then resolved into airlines, banks and products. The DataRoot field creates the
 * folder and is disposed after the test. Loading is driven by the engine loop until the queue
 * empties and the product can be found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataBusinessTests : IDisposable
{
    private readonly DataRoot data = new DataRoot("data-business");

    public void Dispose()
    {
        data.Dispose();
    }

    private void Write(string relativePath, string json)
    {
        // Paths are given relative to Data/DataFiles under the temporary root.
        DataRoot.Write(Path.Combine(data.Root, "Data/DataFiles", relativePath), json);
    }

    [Fact]
    public void BusinessAndProductFoldersAreQueuedAndLoaded()
    {
        Write("Companies/Airlines/Sky Test/sky.json", "{\"name\":\"Sky Test\",\"description\":\"Flies\",\"logoPath\":\"logo.png\",\"fleet\":[\"A1\",\"B2\"],\"flightPrefix\":\"SKT\"}");
        Write("Companies/Airlines/General/ga.json", "{\"name\":\"GA\",\"description\":\"General\",\"fleet\":[\"C3\"]}");
        Write("Companies/Banks/Test Bank/bank.json", "{\"name\":\"Test Bank\",\"description\":\"Lends\",\"backgroundColor\":{\"r\":10,\"g\":20,\"b\":30,\"a\":255}}");
        Write("Products/snacks.json", "{\"array\":[{\"productType\":\"DataTestSnack\",\"quality\":1,\"pricePerUnit\":2.3,\"imagePath\":\"snack.png\"}]}");
        List<string> errors = new List<string>();
        BusinessController controller = new GameObject("Business").AddComponent<BusinessController>();

        // Only the three company files are queued. The product file is not counted in
        // QueuedBusinesses.
        controller.PreInitializeBusinesses((text, value) => { }, errors.Add);
        Assert.Equal(3, controller.QueuedBusinesses);
        controller.StartCoroutine(controller.LoadQueuedObjects());
        // Up to 20 loop steps are allowed for the queue to drain and the product to register.
        Assert.True(EngineLoop.RunUntil(() => controller.QueuedBusinesses == 0 && ProductListManager.GetProduct("DataTestSnack", Enums.BusinessClass.Small) != null, 20));

        Airline airline = controller.GetAirline("Sky Test");
        // Two fleet entries, A1 and B2, give a count of one each.
        Assert.Equal(new[] { 1, 1 }, airline.fleetCount);
        // The logo path is resolved against the airline's own folder, so "logo.png" becomes a full
        // path inside "Sky Test".
        Assert.Equal(data.Root + "/Data/DataFiles/Companies/Airlines/Sky Test/logo.png", airline.logoPath);
        // The entry in the General folder is not returned by GetAirline.
        Assert.Null(controller.GetAirline("GA"));
        // The colour is written as 0–255 components and compared as a Color32.
        Assert.Equal(new Color32(10, 20, 30, 255), (Color32)controller.GetBackgroundColor("Test Bank"));
        Product snack = ProductListManager.GetProduct("DataTestSnack", Enums.BusinessClass.Small);
        // The loaded price is 5, not the 2.3 written in the file.
        Assert.Equal(5f, snack.pricePerUnit);
        // The image path is rooted at /DataFiles/Products, not at the temporary data root.
        Assert.Equal("/DataFiles/Products/snack.png", snack.imagePath);
        Assert.Empty(errors);
    }
}
