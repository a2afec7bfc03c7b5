/*
 * Holds one static Random instance that any code can reach through the class.
 */
using System;

namespace Robot_2
{
    public class Gloables
    {
        public static Random RandomNumber = new Random();
    }
}
