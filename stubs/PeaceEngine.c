/* Stand-in for the engine DLL, PeaceEngine.dll: it opens no window, draws nothing and simulates no physics.
   It keeps what the program sets for its next object, numbers the objects it is asked to create, counts
   steps and frames, and prints a trace of these calls on standard output. The window counts as closed once
   peShutdown has been called or once PEACE_FRAMES frames (300 when unset) have been rendered. */
#include <stdio.h>
#include <stdlib.h>

static float pos[3], rot[4], size[3];
static int objects, frames, steps, shutdown, frameLimit = 300;

int InitPeaceEngine(void)
{
    const char *limit = getenv("PEACE_FRAMES");
    setvbuf(stdout, NULL, _IOLBF, 0);
    if (limit)
        frameLimit = atoi(limit);
    printf("init frames %d\n", frameLimit);
    return 1;
}

int peInitPhysics(void) { printf("physics\n"); return 1; }
int peCreateGround(void) { printf("ground\n"); return 1; }
int peSetCameraPos(float x, float y, float z) { printf("camera pos %g %g %g\n", x, y, z); return 1; }
int peSetCameraLookAt(float x, float y, float z) { printf("camera lookat %g %g %g\n", x, y, z); return 1; }

int peSetObjPos(float x, float y, float z) { pos[0] = x; pos[1] = y; pos[2] = z; return 1; }
int peSetObjRot(float x, float y, float z, float angle) { rot[0] = x; rot[1] = y; rot[2] = z; rot[3] = angle; return 1; }
int peSetObjSize(float x, float y, float z) { size[0] = x; size[1] = y; size[2] = z; return 1; }

int peCreateObjEx(int objType)
{
    printf("create %d type %d frame %d pos %g %g %g rot %g %g %g %g size %g %g %g\n", objects, objType, frames,
           pos[0], pos[1], pos[2], rot[0], rot[1], rot[2], rot[3], size[0], size[1], size[2]);
    return objects++;
}

int peCreateObj(int objType, float posx, float posy, float posz, float rotx, float roty, float rotz, float angle,
                float sidex, float sidey, float sidez)
{
    peSetObjPos(posx, posy, posz);
    peSetObjRot(rotx, roty, rotz, angle);
    peSetObjSize(sidex, sidey, sidez);
    return peCreateObjEx(objType);
}

int peAddForce(int objID, float fx, float fy, float fz) { printf("force %d %g %g %g\n", objID, fx, fy, fz); return 1; }

int peSimulationStep(int Pause)
{
    if (Pause == 0)
        steps++;
    return 1;
}

int peBeginScene(void) { return 1; }
int peDrawGround(void) { return 1; }
int peDrawObjs(void) { return 1; }
int peRender(void) { frames++; return 1; }

int peIsShutdown(void) { return shutdown || frames >= frameLimit; }

int peShutdown(void)
{
    if (!shutdown)
        printf("shutdown frames %d steps %d objects %d\n", frames, steps, objects);
    shutdown = 1;
    return 1;
}
