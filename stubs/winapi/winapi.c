/*
 * Stand-in for the few Windows API functions that NativeMethod declares and the jobs call
 * (user32 GetForegroundWindow, IsWindow, EnableWindow, SwitchToThisWindow, GetWindowThreadProcessId;
 * kernel32 OpenProcess, CloseHandle, QueryFullProcessImageName; psapi GetModuleFileNameEx;
 * shell32 ShellExecute), so that the program runs under Mono on Linux. It is no part of Windows:
 * every window belongs to this process, the foreground window is a handle of ours, its process
 * is this one and its image is /proc/self/exe. ShellExecute really opens the file, its Windows
 * backslashes read as slashes: it runs it when it is executable, runs it with sh when it is a
 * script (#!; a downloaded file has no exec bit), else hands it to xdg-open.
 * Built by test.sh and start.sh as libuser32.so, libpsapi.so and libshell32.so (found on
 * LD_LIBRARY_PATH) and libkernel32.so (loaded with LD_PRELOAD, since Mono maps kernel32 to itself).
 */
#include <fcntl.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define OUR_WINDOW ((void *)0x1177)
#define OUR_PROCESS ((void *)0x1178)

void *GetForegroundWindow(void) { return OUR_WINDOW; }
int IsWindow(void *hwnd) { return hwnd != 0; }
int EnableWindow(void *hwnd, int enable) { (void)hwnd; (void)enable; return 0; }
void SwitchToThisWindow(void *hwnd, int restore) { (void)hwnd; (void)restore; }

void *GetWindowThreadProcessId(void *hwnd, int *pid)
{
    (void)hwnd;
    if (pid)
        *pid = (int)getpid();
    return (void *)(intptr_t)getpid();
}

void *OpenProcess(int access, int inherit, int pid)
{
    (void)access; (void)inherit;
    return pid == (int)getpid() ? OUR_PROCESS : 0;
}

int CloseHandle(void *handle) { return handle == OUR_PROCESS; }

static uint32_t image_name(void *process, char *name, uint32_t size)
{
    ssize_t n;
    if (process != OUR_PROCESS || size == 0)
        return 0;
    n = readlink("/proc/self/exe", name, size - 1);
    if (n < 0)
        return 0;
    name[n] = '\0';
    return (uint32_t)n;
}

int QueryFullProcessImageNameA(void *process, uint32_t flags, char *name, uint32_t *size)
{
    uint32_t n;
    (void)flags;
    n = image_name(process, name, *size);
    if (n == 0)
        return 0;
    *size = n;
    return 1;
}

uint32_t GetModuleFileNameExA(void *process, void *module, char *name, int size)
{
    (void)module;
    return image_name(process, name, (uint32_t)size);
}

static int is_script(const char *file)
{
    char head[2];
    int fd = open(file, O_RDONLY);
    int n = fd < 0 ? 0 : (int)read(fd, head, 2);
    if (fd >= 0)
        close(fd);
    return n == 2 && head[0] == '#' && head[1] == '!';
}

void *ShellExecuteA(void *hwnd, const char *op, const char *path, const char *params, const char *dir, int show)
{
    char file[4096];
    char *c;
    pid_t pid;
    (void)hwnd; (void)op; (void)show;
    if (!path || strlen(path) >= sizeof(file))
        return (void *)2;
    strcpy(file, path);
    for (c = file; *c; c++)
        if (*c == '\\')
            *c = '/';
    pid = fork();
    if (pid < 0)
        return (void *)8;
    if (pid == 0) {
        if (dir && *dir && chdir(dir) != 0)
            _exit(127);
        if (access(file, X_OK) == 0)
            execl("/bin/sh", "sh", "-c", "exec \"$0\" $1", file, params ? params : "", (char *)0);
        else if (is_script(file))
            execl("/bin/sh", "sh", "-c", "exec sh \"$0\" $1", file, params ? params : "", (char *)0);
        else
            execlp("xdg-open", "xdg-open", file, (char *)0);
        _exit(127);
    }
    return (void *)42;
}
