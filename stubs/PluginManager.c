/* Stands in for PluginManager.Dll, the phone's plug-in manager: the settings program loads one
 * plug-in (a shared library named *.dll) at a time through it and asks that plug-in for its
 * name, version, description and parameter values. Every call after LoadPlugin is answered by
 * the plug-in's export of the same name. Strings cross as UTF-16 (uint16_t), BOOL as int. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static void *plugin;

/* The plug-in's export NAME, or NULL when no plug-in is loaded or it lacks that export. */
static void *export_of(const char *name)
{
    return plugin ? dlsym(plugin, name) : NULL;
}

int UnloadPlugin(void)
{
    if (!plugin)
        return 0;
    dlclose(plugin);
    plugin = NULL;
    return 1;
}

int LoadPlugin(const char *fileName)
{
    UnloadPlugin();
    if (!fileName || !*fileName)
        return 0;

    /* Without a slash dlopen would search the library path instead of opening the file. */
    char *path = malloc(strlen(fileName) + 3);
    if (!path)
        return 0;
    strcpy(path, strchr(fileName, '/') ? "" : "./");
    strcat(path, fileName);
    void *handle = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    free(path);
    if (!handle)
        return 0;

    if (!dlsym(handle, "PluginName") || !dlsym(handle, "Execute")) {
        dlclose(handle);
        return 0;
    }
    plugin = handle;
    return 1;
}

int InterfaceVersion(void)
{
    int (*fn)(void) = (int (*)(void))export_of("InterfaceVersion");
    return fn ? fn() : 0;
}

int PluginVersion(void)
{
    int (*fn)(void) = (int (*)(void))export_of("PluginVersion");
    return fn ? fn() : 0;
}

int ParameterCount(void)
{
    int (*fn)(void) = (int (*)(void))export_of("ParameterCount");
    return fn ? fn() : 0;
}

void PluginName(uint16_t *name)
{
    void (*fn)(uint16_t *) = (void (*)(uint16_t *))export_of("PluginName");
    if (fn)
        fn(name);
}

void PluginDescription(uint16_t *description)
{
    void (*fn)(uint16_t *) = (void (*)(uint16_t *))export_of("PluginDescription");
    if (fn)
        fn(description);
}

void LastError(uint16_t *error)
{
    void (*fn)(uint16_t *) = (void (*)(uint16_t *))export_of("LastError");
    if (fn)
        fn(error);
}

void ParameterValue(int32_t index, uint16_t *parameter)
{
    void (*fn)(int32_t, uint16_t *) = (void (*)(int32_t, uint16_t *))export_of("ParameterValue");
    if (fn)
        fn(index, parameter);
}

int Execute(const uint16_t *parameter)
{
    int (*fn)(const uint16_t *) = (int (*)(const uint16_t *))export_of("Execute");
    return fn ? fn(parameter) != 0 : 0;
}
