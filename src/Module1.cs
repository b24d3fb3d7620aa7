/*
 * Builds a stepped tower of boxes in the native PeaceEngine physics engine. It runs a
 * simulate-and-render loop until the engine reports shutdown, and drops one more box onto the
 * tower part way through. Every engine operation goes through the P/Invoke declarations to
 * PeaceEngine.dll. Main does the setup, calls CreateTower, then repeats a frame that begins the
 * scene, steps the simulation, draws, renders and calls MainLoop. The static counters counter and
 * objcount are shared by Main's loop, CreateTower, drop_object and MainLoop.
 */
namespace peDominoc01
{
    [Microsoft.VisualBasic.CompilerServices.StandardModule]
    internal sealed partial class Module1
    {
        /// <summary>
        /// Frame count, raised once per pass of Main's loop by MainLoop; drop_object runs when it
        /// equals 155.
        /// </summary>
        static int counter;
        /// <summary>
        /// Number of bodies this code has asked the engine to create: 105 after CreateTower and 106
        /// after the drop.
        /// </summary>
        static int objcount;

        /// <summary>
        /// Each import loads PeaceEngine.dll by name and binds to the exact export given in
        /// EntryPoint. SetLastError makes the native last-error code readable through
        /// Marshal.GetLastWin32Error after each call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll", 
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "InitPeaceEngine", 
                                                  ExactSpelling = true)]
        private static extern int InitPeaceEngine();

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peBeginScene", 
                                                  ExactSpelling = true)]
        private static extern int peBeginScene();

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peRender", 
                                                  ExactSpelling = true)]
        private static extern int peRender();

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peShutdown",
                                                  ExactSpelling = true)]
        private static extern int peShutdown();

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peInitPhysics",
                                                  ExactSpelling = true)]
        private static extern int peInitPhysics();

        /// <summary>
        /// Creates a body from explicit arguments: a type, a position, rotation values and three
        /// side lengths. drop_object uses the returned int as the object ID it passes to
        /// peAddForce.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peCreateObj",
                                                  ExactSpelling = true)]
        private static extern int peCreateObj(int objType,float posx,
                                                          float posy,float posz,
                                                          float rotx,float roty,
                                                          float rotz,float angle,
                                                          float sidex, float sidey,
                                                          float sidez);

        /// <summary>
        /// peSetObjPos, peSetObjRot and peSetObjSize take no object ID. CreateTower calls all three
        /// before each peCreateObjEx, which is passed only the type, so that sequence is the only
        /// way this code gives tower pieces their placement and dimensions.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peSetObjPos",
                                                  ExactSpelling = true)]
        private static extern int peSetObjPos(float posx,
                                              float posy,float posz);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peSetObjRot",
                                                  ExactSpelling = true)]
        private static extern int peSetObjRot(float rotx,
                                              float roty,float rotz,float angle);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peSetObjSize",
                                                  ExactSpelling = true)]
        private static extern int peSetObjSize(float Sizex,float Sizey,float Sizez);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peSetObjPosx",
                                                  ExactSpelling = true)]
        private static extern int peSetObjPosx(float posx);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peCreateObjEx",
                                                  ExactSpelling = true)]
        private static extern int peCreateObjEx(int objType);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peDrawObjs",
                                                  ExactSpelling = true)]
        private static extern int peDrawObjs();

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peDrawGround",
                                                  ExactSpelling = true)]
        private static extern int peDrawGround();

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peCreateGround",
                                                  ExactSpelling = true)]
        private static extern int peCreateGround();

        /// <summary>
        /// Advances the physics; stepSim always passes 0 for Pause.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peSimulationStep",
                                                  ExactSpelling = true)]
        private static extern int peSimulationStep(int Pause);

        /// <summary>
        /// With default marshalling the bool return is read as a 4-byte Win32 BOOL, so any nonzero
        /// value ends Main's loop.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peIsShutdown",
                                                  ExactSpelling = true)]
        private static extern bool peIsShutdown();

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peSetDensity",
                                                  ExactSpelling = true)]
        private static extern int peSetDensity(float Value);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peAddForce",
                                                  ExactSpelling = true)]
        private static extern int peAddForce(int objID,float fx,float fy,float fz);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peAddForcex",
                                                  ExactSpelling = true)]
        private static extern int peAddForcex(float fx, float fy, float fz);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peSetCameraLookAt",
                                                  ExactSpelling = true)]
        private static extern int peSetCameraLookAt(float posx, float posy, float posz);

        [System.Runtime.InteropServices.DllImport("PeaceEngine.dll",
                                                  CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                                                  SetLastError = true, EntryPoint = "peSetCameraPos",
                                                  ExactSpelling = true)]
        private static extern int peSetCameraPos(float posx, float posy, float posz);

        public static void Main()
        {
            InitPeaceEngine();
            peInitPhysics();
            peCreateGround();
            // Camera and look-at point share x = -1.15, which is the tower's centre line, so the
            // view looks along y straight at the tower.
            peSetCameraPos(-1.15f, 8.0f, 4.0f);
            peSetCameraLookAt(-1.15f, -6.0f, 2.5f);
            CreateTower();
            while (!peIsShutdown())
            {
                // Per-frame order is: begin scene, one simulation step, draw ground then objects,
                // present with peRender, then MainLoop's bookkeeping. A body dropped by MainLoop
                // is therefore first drawn in the following frame.
                peBeginScene();
                stepSim(1);
                peDrawGround();
                peDrawObjs();
                peRender();
                MainLoop();
            }
            // Reached once peIsShutdown reports true.
            peShutdown();
        }

        static void CreateTower()
        {
            // i always equals m - 1 inside a layer, so the continue tests skip the first m - 1
            // positions. Each layer is therefore one piece shorter at each end than the layer
            // below.
            int i = 0, k, m, n;
            // Eight layers are attempted, but layer 8 adds nothing: its upright loop would run n =
            // 8..7 and its flat loop k = 8..6.
            for (m = 1; m <= 8; ++m)
            {
                // Upright pieces use n = m..15-m, which is 16-2m per layer. Layer 1 has n = 1..14
                // at x = -4.4..2.1, and layers 1 to 7 give 14+12+...+2 = 56 pieces. The midpoint n
                // = 7.5 maps to x = -1.15 on every layer, keeping the tower centred under the
                // camera and the drop point.
                for (n = 1; n < 16 - m; ++n)
                {
                    if (n <= i)
                        continue;
                    // x advances 0.5 per piece, and all pieces sit at y = -6. z rises 0.75 per
                    // layer, so layer 1 is at 0.3.
                    peSetObjPos((float)(n * 0.5 - 4.9),-6.0f, (float)(m * 0.75 - 0.45));
                    peSetObjRot(0.0f, 0.0f, 0.0f, 0.0f);
                    // Upright pieces are thin in x (0.15), while the flat pieces below are thin in
                    // z (0.12).
                    peSetObjSize(0.15f, 0.5f, 0.5f);
                    peCreateObjEx(0);
                    ++objcount;
                }

                // Flat pieces use k = m..14-m, which is 15-2m per layer and 49 in total. x = k*0.5
                // - 4.65 is 0.25 past upright n = k, centring the piece between uprights k and
                // k+1. z = m*0.75 + 0.004 is 0.454 above that layer's upright z.
                for (k = 1; k < 15 - m; ++k)
                {
                    if (k <= i)
                        continue;
                    peSetObjPos((float)(k * 0.5 - 4.65),-6.0f, (float)(m * 0.75 + 0.004));
                    peSetObjRot(0.0f, 0.0f, 0.0f, 0.0f);
                    peSetObjSize(0.5f, 0.5f, 0.12f);
                    peCreateObjEx(0);
                    ++objcount;
                }
                // Raising i here is what trims the next layer.
                ++i;
            }
        }

        /// <summary>
        /// Runs n simulation steps back to back; an n of 0 or less runs none. Main always passes 1.
        /// </summary>
        static void stepSim(int n)
        {
            for (int i = 0; i < n; ++i)
                peSimulationStep(0);
        }

        /// <summary>
        /// Creates a 0.5 cube at (-1.15, -6, 8), straight above the tower's centre line, with zero
        /// rotation. It then applies a force of -200 along z to the ID that creation returned,
        /// pushing the cube down toward the top layer.
        /// </summary>
        static void drop_object()
        {
            int objID = peCreateObj(0, -1.15f, -6.0f, 8.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.5f, 0.5f, 0.5f);
            peAddForce(objID, 0.0f, 0.0f, -200.0f);
            ++objcount;
        }

        /// <summary>
        /// Called once per frame after rendering. counter == 155 holds on exactly one call, so
        /// drop_object runs only once. The objcount test uses equality, so it fires only at exactly
        /// 20000.
        /// </summary>
        static void MainLoop()
        {
            ++counter;
            if (counter == 155)
                drop_object();
            if (objcount == 20000)
            {
                // Runs inside the frame loop. Main's loop still checks peIsShutdown afterwards,
                // and Main calls peShutdown again once that check ends the loop.
                peShutdown();
            }
        }
    }
}
