/*
 * Parses a get-cities reply into the prompt text, the city list and the district list, where each
 * district holds polygons built from latitude, longitude and ordinal points. Cities take their
 * name from the element value, while districts take it from a name CDATA child.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// {text-to-ask-city}, &lt;cities&gt;&lt;city id=&gt;name&lt;/city&gt;*&lt;/cities&gt; and
    /// &lt;districts&gt;&lt;district id= priority=&gt;{name}&lt;polygons&gt;&lt;polygon&gt;&lt;point latitude= longitude= ordinal=/&gt;*&lt;/polygon&gt;*&lt;/polygons&gt;&lt;/district&gt;*&lt;/districts&gt;.
    /// Both lists are created first, so a missing list is empty, not null.
    /// </summary>
    public class GetCitiesResponse : Response
    {
        public string TextToAskCity { get; set; }
        public List<City> Cities { get; set; }
        public List<District> Districts { get; set; }

        public GetCitiesResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            // Both lists are reset on every Parse, so a second call does not append to earlier
            // results.
            Cities = new List<City>();
            Districts = new List<District>();
            TextToAskCity = RootElement.GetCData("text-to-ask-city");
            foreach (var cityElement in RootElement.GetElementsList("cities", "city"))
            {
                Cities.Add(new City(Convert.ToInt32(cityElement.GetAttributeValue("id")), cityElement.Value));
            }
            foreach (var districtElement in RootElement.GetElementsList("districts", "district"))
            {
                // Points stay in document order inside each polygon; the ordinal is stored with
                // each point, but nothing here sorts by it.
                var polygons = districtElement.GetElementsList("polygons", "polygon")
                    .Select(polygon => new DistrictPolygon(polygon.Elements("point")
                        .Select(point => new DistrictPolygonPoint(
                            Convert.ToDouble(point.GetAttributeValue("latitude"), CultureInfo.InvariantCulture),
                            Convert.ToDouble(point.GetAttributeValue("longitude"), CultureInfo.InvariantCulture),
                            Convert.ToInt32(point.GetAttributeValue("ordinal")))).ToList())).ToList();
                Districts.Add(new District(Convert.ToInt32(districtElement.GetAttributeValue("id")),
                                           districtElement.GetCData("name"),
                                           Convert.ToSingle(districtElement.GetAttributeValue("priority"), CultureInfo.InvariantCulture),
                                           polygons));
            }
        }
    }
}
