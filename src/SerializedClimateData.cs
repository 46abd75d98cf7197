/*
 * Holds a queue of WeatherType entries and the current WeatherPrognosis in a serializable form;
 * days are taken from the front of the queue.
 */
using System.Collections.Generic;

[System.Serializable]
public class SerializedClimateData
{
    public WeatherPrognosis currentWeatherPrognosis;

    public List<WeatherType> weatherQueue;

    public SerializedClimateData(List<WeatherType> weatherQueue)
    {
        this.weatherQueue = weatherQueue;
    }

    public void AddWeatherToQueue(WeatherType weather)
    {
        weatherQueue.Add(weather);
    }

    public void CycleWeatherDay()
    {
        // Throws ArgumentOutOfRangeException when the queue is empty.
        weatherQueue.RemoveAt(0);
    }

    public void PurgeWeatherQueue()
    {
        weatherQueue.Clear();
    }
    
    public void SetDataForSerialization(WeatherPrognosis currentWeatherPrognosis)
    {
        this.currentWeatherPrognosis = currentWeatherPrognosis;
    }
}
