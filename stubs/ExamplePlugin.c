/* Stands in for a plug-in of the phone's plug-in manager (Plugins/Example.dll): it tells its
 * name, version, description and suggested parameters, and its Execute prints the parameter
 * to standard output. Strings cross as UTF-16 (uint16_t) into buffers of the caller (256 units
 * for names and parameters, 1024 for the description), BOOL as int. */
#include <stdint.h>
#include <stdio.h>

static const uint16_t *const parameters[] = { u"Hello", u"Hello, world", u"42" };
#define PARAMETER_COUNT ((int)(sizeof parameters / sizeof parameters[0]))

static const uint16_t *last_error = u"";

static void copy(uint16_t *to, const uint16_t *from)
{
    if (!to)
        return;
    while ((*to++ = *from++))
        ;
}

int InterfaceVersion(void) { return 1; }

int PluginVersion(void) { return 12; } /* shown as 1.2 */

int ParameterCount(void) { return PARAMETER_COUNT; }

void PluginName(uint16_t *name) { copy(name, u"Example"); }

void PluginDescription(uint16_t *description)
{
    copy(description, u"Example plug-in: prints its parameter to standard output.");
}

void ParameterValue(int32_t index, uint16_t *parameter)
{
    copy(parameter, index >= 0 && index < PARAMETER_COUNT ? parameters[index] : u"");
}

void LastError(uint16_t *error) { copy(error, last_error); }

/* Prints the UTF-16 parameter as a UTF-8 line. */
int Execute(const uint16_t *parameter)
{
    for (const uint16_t *p = parameter; p && *p; p++) {
        uint32_t c = *p;
        if (c >= 0xD800 && c < 0xDC00 && p[1] >= 0xDC00 && p[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++p - 0xDC00);
        if (c < 0x80)
            putchar(c);
        else if (c < 0x800)
            putchar(0xC0 | c >> 6), putchar(0x80 | (c & 0x3F));
        else if (c < 0x10000)
            putchar(0xE0 | c >> 12), putchar(0x80 | (c >> 6 & 0x3F)), putchar(0x80 | (c & 0x3F));
        else
            putchar(0xF0 | c >> 18), putchar(0x80 | (c >> 12 & 0x3F)),
                putchar(0x80 | (c >> 6 & 0x3F)), putchar(0x80 | (c & 0x3F));
    }
    putchar('\n');
    if (fflush(stdout) != 0 || ferror(stdout)) {
        clearerr(stdout);
        last_error = u"Could not write to standard output.";
        return 0;
    }
    last_error = u"";
    return 1;
}
