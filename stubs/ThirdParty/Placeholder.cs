namespace MEC { }
