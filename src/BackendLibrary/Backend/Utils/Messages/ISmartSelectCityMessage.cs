/*
 * Extends IMessage with district selection. The caller can check for and trigger location
 * detection, test a latitude and longitude against a polygon of DistrictPolygonPoint, update the
 * detected city text, show the full district list, and read the chosen answer.
 */
using BackendLibrary.Backend.ModelFolder.Internal;
using System.Collections.Generic;

namespace BackendLibrary.Backend.Utils.Messages {
	public interface ISmartSelectCityMessage : IMessage {
		bool CanAutoDetectLocation();
		void DetectLocation();
		bool IsLocationInPolygon(List<DistrictPolygonPoint> districtPolygonPoints, double latitude, double longitude);
		void UpdateAutoDetectionCityText(string name);
		void ShowFullDistrictsList(string text);
		string GetSelectedAnswer();
		
	}
}
