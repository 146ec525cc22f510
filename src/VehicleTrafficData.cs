// One live traffic car: its handler, the lane it drives and its place on that lane.
public class VehicleTrafficData
{
    public AICarHandler CarHandler;
    public TrafficLaneData Lane;
    public AIVehicleLaneData LaneCar;
}
