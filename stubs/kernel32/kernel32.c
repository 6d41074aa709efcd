/*
 * Stand-in for the two INI calls of Windows' kernel32 that CommonFunc declares:
 * GetPrivateProfileString and WritePrivateProfileString. Built by src/CommonFunc.csproj off
 * Windows as libkernel32.so beside CommonFunc.dll, where Mono's DllImport("kernel32") finds it.
 * Strings come UTF-8 encoded; a backslash in a path is a separator, as on Windows.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\') *c = '/';
    return p;
}

static char *read_file(const char *path)
{
    char *p = unix_path(path), *buf = NULL;
    FILE *f = fopen(p, "rb");
    long n;
    free(p);
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(n + 1);
    n = (long)fread(buf, 1, n, f);
    buf[n] = 0;
    fclose(f);
    return buf;
}

/* The text of [start, end) with blanks at both sides cut off, in out. */
static void trimmed(const char *start, const char *end, char *out)
{
    while (start < end && isspace((unsigned char)*start)) start++;
    while (end > start && isspace((unsigned char)end[-1])) end--;
    memmove(out, start, end - start);
    out[end - start] = 0;
}

/*
 * Finds key in section. Sets *section_end to where a new key of the section goes (NULL when the
 * section is missing) and returns the start of the key's line, or NULL; *line_end is its end.
 */
static const char *find_key(const char *text, const char *section, const char *key,
                            const char **section_end, const char **line_end)
{
    const char *line = text;
    int in_section = 0;
    char *name = malloc(strlen(text) + 1);
    *section_end = NULL;
    while (*line)
    {
        const char *end = line + strcspn(line, "\n");
        const char *next = *end ? end + 1 : end;
        trimmed(line, end, name);
        if (name[0] == '[')
        {
            char *close = strchr(name, ']');
            if (close) *close = 0;
            trimmed(name + 1, name + strlen(name), name);
            in_section = strcasecmp(name, section) == 0;
            if (in_section) *section_end = next;
        }
        else if (in_section)
        {
            const char *eq = memchr(line, '=', end - line);
            if (eq)
            {
                trimmed(line, eq, name);
                if (strcasecmp(name, key) == 0)
                {
                    *line_end = next;
                    free(name);
                    return line;
                }
            }
            if (name[0] != 0) *section_end = next;
        }
        line = next;
    }
    free(name);
    return NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    char *text = read_file(filePath);
    const char *section_end, *line_end, *line = NULL;
    char *value = NULL;
    const char *result = def ? def : "";
    int n;
    if (text && section && key)
        line = find_key(text, section, key, &section_end, &line_end);
    if (line)
    {
        const char *eq = strchr(line, '=') + 1;
        value = malloc(line_end - eq + 1);
        trimmed(eq, line_end, value);
        result = value;
    }
    if (size <= 0)
        n = 0;
    else
    {
        n = (int)strlen(result);
        if (n > size - 1) n = size - 1;
        memcpy(retVal, result, n);
        retVal[n] = 0;
    }
    free(value);
    free(text);
    return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *filePath)
{
    char *text = read_file(filePath), *path;
    const char *section_end, *line_end, *line;
    FILE *f;
    if (!section || !key) { free(text); return 0; }
    if (!text) text = calloc(1, 1);
    line = find_key(text, section, key, &section_end, &line_end);
    path = unix_path(filePath);
    f = fopen(path, "wb");
    free(path);
    if (!f) { free(text); return 0; }
    if (line)
    {
        /* replace the value of the key's line */
        fwrite(text, 1, line - text, f);
        fprintf(f, "%s=%s\r\n", key, val ? val : "");
        fputs(line_end, f);
    }
    else if (section_end)
    {
        /* add the key at the end of its section */
        fwrite(text, 1, section_end - text, f);
        if (section_end > text && section_end[-1] != '\n') fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, val ? val : "");
        fputs(section_end, f);
    }
    else
    {
        /* add the section and the key at the end of the file */
        size_t n = strlen(text);
        fputs(text, f);
        if (n > 0 && text[n - 1] != '\n') fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, val ? val : "");
    }
    fclose(f);
    free(text);
    return 1;
}
