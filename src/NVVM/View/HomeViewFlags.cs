namespace CS2_Lights.NVVM.View
{
    public static class HomeViewFlags
    {
        public static bool afterConnectionFlag = false; //set by HomeView once the box is connected
    }
}
