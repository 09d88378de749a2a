/*
 * Stand-in for NationalInstruments.UDC.Native.dll, the native settings library that the Core's
 * NativeMethods imports and that no package registry serves. The build compiles it with gcc into
 * a file of that exact name beside every assembly that uses the Core.
 *
 * Every setting lives in one plain text file, in [section] blocks of key=value lines, whose path
 * comes from the environment variable UDC_SETTINGS ($HOME/.udc/settings.ini when unset). The file
 * is read on each call and rewritten on each write. Sections:
 *   [common]                       common settings
 *   [<configType>]                 a config type's settings; [Ceip], [Slcp] and [Ipf] also hold
 *                                  that application's LoggingDirectory, AppDirectory and TestMode
 *   [webpipeline.<App>]            web pipeline common settings, read before [common]
 *   [webpipeline.<App>.<type>]     web pipeline settings of a config type, read before [<type>]
 *
 * It also stands in for the licensing service behind GetVLASetting, which cannot be had here: that
 * call always refuses.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

enum
{
    Success = 0,
    UnknownFailure = -1,
    BufferTooShort = -2,
    ConfigAccessFailure = -3,
    ConfigSettingNotFound = -4
};

enum { VLAResultUnknown = -1 };

static const char *const AppNames[] = { "Ceip", "Slcp", "Ipf" };

typedef struct
{
    char *section;
    char *key;
    char *value;
} Entry;

typedef struct
{
    Entry *entries;
    int count;
} Store;

static const char *settings_path(void)
{
    static char fallback[4096];
    const char *path = getenv("UDC_SETTINGS");
    if (path && *path)
    {
        return path;
    }
    snprintf(fallback, sizeof fallback, "%s/.udc/settings.ini", getenv("HOME") ? getenv("HOME") : "/tmp");
    return fallback;
}

/* The folder that holds the settings file. */
static void settings_folder(char *folder, size_t length)
{
    const char *slash;
    snprintf(folder, length, "%s", settings_path());
    slash = strrchr(folder, '/');
    if (slash)
    {
        folder[slash - folder] = '\0';
    }
    else
    {
        snprintf(folder, length, ".");
    }
}

static const char *app_name(int udcApplicationType)
{
    return udcApplicationType >= 0 && udcApplicationType < 3 ? AppNames[udcApplicationType] : "Unknown";
}

static void store_add(Store *store, const char *section, const char *key, const char *value)
{
    store->entries = realloc(store->entries, (store->count + 1) * sizeof(Entry));
    store->entries[store->count].section = strdup(section);
    store->entries[store->count].key = strdup(key);
    store->entries[store->count].value = strdup(value);
    store->count++;
}

static void entry_free(Entry *entry)
{
    free(entry->section);
    free(entry->key);
    free(entry->value);
}

static void store_free(Store *store)
{
    for (int i = 0; i < store->count; i++)
    {
        entry_free(&store->entries[i]);
    }
    free(store->entries);
}

static void store_remove(Store *store, int index)
{
    entry_free(&store->entries[index]);
    store->entries[index] = store->entries[--store->count];
}

/* A missing file is an empty store. */
static int store_load(Store *store)
{
    char *line = NULL;
    size_t capacity = 0;
    char section[256] = "";
    FILE *file = fopen(settings_path(), "r");

    memset(store, 0, sizeof *store);
    if (!file)
    {
        return errno == ENOENT ? Success : ConfigAccessFailure;
    }
    while (getline(&line, &capacity, file) != -1)
    {
        char *equals;
        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] == '[' && strchr(line, ']'))
        {
            *strchr(line, ']') = '\0';
            snprintf(section, sizeof section, "%s", line + 1);
        }
        else if (line[0] != '#' && (equals = strchr(line, '=')) != NULL)
        {
            *equals = '\0';
            store_add(store, section, line, equals + 1);
        }
    }
    free(line);
    fclose(file);
    return Success;
}

/* Writes the store grouped by section, through a temporary file renamed over the settings file. */
static int store_save(Store *store)
{
    char temporary[4200];
    char folder[4096];
    FILE *file;

    settings_folder(folder, sizeof folder);
    mkdir(folder, 0755);
    snprintf(temporary, sizeof temporary, "%s.tmp", settings_path());
    file = fopen(temporary, "w");
    if (!file)
    {
        return ConfigAccessFailure;
    }
    for (int i = 0; i < store->count; i++)
    {
        int first = 1;
        for (int j = 0; j < i && first; j++)
        {
            first = strcmp(store->entries[j].section, store->entries[i].section) != 0;
        }
        if (!first)
        {
            continue;
        }
        fprintf(file, "[%s]\n", store->entries[i].section);
        for (int j = i; j < store->count; j++)
        {
            if (strcmp(store->entries[j].section, store->entries[i].section) == 0)
            {
                fprintf(file, "%s=%s\n", store->entries[j].key, store->entries[j].value);
            }
        }
    }
    if (fclose(file) != 0 || rename(temporary, settings_path()) != 0)
    {
        return ConfigAccessFailure;
    }
    return Success;
}

static int store_find(Store *store, const char *section, const char *key)
{
    for (int i = 0; i < store->count; i++)
    {
        if (strcmp(store->entries[i].section, section) == 0 && strcmp(store->entries[i].key, key) == 0)
        {
            return i;
        }
    }
    return -1;
}

static const char *store_lookup(Store *store, const char *section, const char *key)
{
    int index = store_find(store, section, key);
    return index < 0 ? NULL : store->entries[index].value;
}

/* Copies the value out when the caller's allocated length holds it and its terminator. */
static int copy_out(const char *value, char *buffer, unsigned int length)
{
    if (!value)
    {
        return ConfigSettingNotFound;
    }
    if (strlen(value) + 1 > length)
    {
        return BufferTooShort;
    }
    memcpy(buffer, value, strlen(value) + 1);
    return Success;
}

/* Reads key from the first section, else from the second. */
static int read_value(const char *first, const char *second, const char *key, char *buffer, unsigned int length)
{
    Store store;
    int result = store_load(&store);
    if (result == Success)
    {
        const char *value = store_lookup(&store, first, key);
        result = copy_out(value ? value : store_lookup(&store, second, key), buffer, length);
    }
    store_free(&store);
    return result;
}

/* A null value removes the key. */
static int write_value(const char *section, const char *key, const char *value)
{
    Store store;
    int result = store_load(&store);
    if (result == Success)
    {
        int index = store_find(&store, section, key);
        if (index >= 0)
        {
            store_remove(&store, index);
        }
        if (value)
        {
            store_add(&store, section, key, value);
        }
        result = store_save(&store);
    }
    store_free(&store);
    return result;
}

/* The folder named by key in the application's section, else <settings folder>/<App><suffix>. */
static int app_folder(int udcApplicationType, const char *key, const char *suffix, char *buffer, unsigned int length)
{
    char fallback[4400];
    char folder[4096];
    settings_folder(folder, sizeof folder);
    snprintf(fallback, sizeof fallback, "%s/%s%s", folder, app_name(udcApplicationType), suffix);
    int result = read_value(app_name(udcApplicationType), app_name(udcApplicationType), key, buffer, length);
    return result == ConfigSettingNotFound ? copy_out(fallback, buffer, length) : result;
}

int ReadCommonSetting(int udcApplicationType, const char *key, char *value, unsigned int valueAllocatedLength)
{
    char webPipeline[300];
    snprintf(webPipeline, sizeof webPipeline, "webpipeline.%s", app_name(udcApplicationType));
    return read_value(webPipeline, "common", key, value, valueAllocatedLength);
}

int ReadSetting(const char *configType, int udcApplicationType, const char *key, char *value, unsigned int valueAllocatedLength)
{
    char webPipeline[600];
    snprintf(webPipeline, sizeof webPipeline, "webpipeline.%s.%s", app_name(udcApplicationType), configType);
    return read_value(webPipeline, configType, key, value, valueAllocatedLength);
}

int WriteCommonSetting(const char *key, const char *value)
{
    return write_value("common", key, value);
}

int WriteSetting(const char *configType, const char *key, const char *value)
{
    return write_value(configType, key, value);
}

int GetMachineId(char *machineId, unsigned int machineIdAllocatedLength)
{
    char *line = NULL;
    size_t capacity = 0;
    int result = ConfigAccessFailure;
    FILE *file = fopen("/etc/machine-id", "r");
    if (file && getline(&line, &capacity, file) != -1)
    {
        line[strcspn(line, "\r\n")] = '\0';
        result = copy_out(line, machineId, machineIdAllocatedLength);
    }
    free(line);
    if (file)
    {
        fclose(file);
    }
    return result;
}

int GetAppDirectory(int udcApplicationType, char *appDirectory, unsigned int appDirectoryAllocatedLength)
{
    return app_folder(udcApplicationType, "AppDirectory", "", appDirectory, appDirectoryAllocatedLength);
}

int GetLoggingDirectory(int udcApplicationType, char *loggingDirectory, unsigned int loggingDirectoryAllocatedLength)
{
    return app_folder(udcApplicationType, "LoggingDirectory", "/Logs", loggingDirectory, loggingDirectoryAllocatedLength);
}

void UDCCoreEnable(int enable)
{
    write_value("common", "UDCCoreEnabled", enable ? "1" : "0");
}

int UDCCoreIsEnabled(void)
{
    char value[32];
    return read_value("common", "common", "UDCCoreEnabled", value, sizeof value) == Success && atoi(value) != 0;
}

int GetTestMode(int udcApplicationType)
{
    char value[32];
    int result = read_value(app_name(udcApplicationType), app_name(udcApplicationType), "TestMode", value, sizeof value);
    if (result == ConfigSettingNotFound)
    {
        return 0;
    }
    return result == Success ? atoi(value) : result;
}

int PurgeWebPipelineSettings(int udcApplicationType)
{
    char prefix[300];
    Store store;
    int result = store_load(&store);
    size_t length = (size_t)snprintf(prefix, sizeof prefix, "webpipeline.%s", app_name(udcApplicationType));
    if (result == Success)
    {
        for (int i = store.count - 1; i >= 0; i--)
        {
            const char *section = store.entries[i].section;
            if (strncmp(section, prefix, length) == 0 && (section[length] == '\0' || section[length] == '.'))
            {
                store_remove(&store, i);
            }
        }
        result = store_save(&store);
    }
    store_free(&store);
    return result;
}

int WriteWebPipelineConfigSetting(const char *configType, int udcApplicationType, const char *key, const char *value)
{
    char section[600];
    snprintf(section, sizeof section, "webpipeline.%s.%s", app_name(udcApplicationType), configType);
    return write_value(section, key, value);
}

int WriteWebPipelineConfigCommonSetting(int udcApplicationType, const char *key, const char *value)
{
    char section[300];
    snprintf(section, sizeof section, "webpipeline.%s", app_name(udcApplicationType));
    return write_value(section, key, value);
}

/* The licensing service's stand-in: it always refuses. */
int GetVLASetting(int *vlaResult)
{
    *vlaResult = VLAResultUnknown;
    return UnknownFailure;
}
