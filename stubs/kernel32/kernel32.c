/*
 * Stand-in for the Windows API (kernel32) on machines that have no kernel32.
 * It holds just the two INI calls that IniFileHelper makes, over a plain INI
 * file of "[section]" and "key=value" lines, with UTF-8 strings.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

enum { OTHER, SECTION, KEY };

/* Reads the whole file, or gives NULL when it can't be read. */
static char *load(const char *path)
{
    char *text = NULL;
    size_t capacity = 0;
    FILE *file = fopen(path, "r");
    if (file)
    {
        if (getdelim(&text, &capacity, '\0', file) < 0)
        {
            free(text);
            text = NULL;
        }
        fclose(file);
    }
    return text;
}

/* Trims the spaces at both ends of s in place. */
static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
    {
        s++;
    }
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
    {
        *--end = '\0';
    }
    return s;
}

/* Splits one line (changed in place) into a section name, or a key and its value. */
static int parse(char *line, char **name, char **value)
{
    char *mark;
    line = trim(line);
    if (*line == '[' && (mark = strchr(line, ']')))
    {
        *mark = '\0';
        *name = trim(line + 1);
        return SECTION;
    }
    if ((mark = strchr(line, '=')))
    {
        *mark = '\0';
        *name = trim(line);
        *value = trim(mark + 1);
        return KEY;
    }
    return OTHER;
}

/* Ends the line at start with a NUL and gives the start of the next one, or NULL after the last. */
static char *next_line(char *start)
{
    char *end = strchr(start, '\n');
    if (!end)
    {
        return NULL;
    }
    *end = '\0';
    return end + 1;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *iniFilePath)
{
    char *text = load(iniFilePath), *line, *next, *copy, *name, *old;
    int kind, in_section = 0, found = 0, done = 0;
    FILE *file = fopen(iniFilePath, "w");
    if (!file)
    {
        free(text);
        return 0;
    }
    for (line = text; line && *line; line = next)
    {
        next = next_line(line);
        copy = strdup(line);
        kind = parse(copy, &name, &old);
        if (kind == SECTION)
        {
            if (in_section && !done)
            {
                fprintf(file, "%s=%s\n", key, value);
                done = 1;
            }
            in_section = strcasecmp(name, section) == 0;
            found |= in_section;
        }
        if (kind == KEY && in_section && !done && strcasecmp(name, key) == 0)
        {
            fprintf(file, "%s=%s\n", key, value);
            done = 1;
        }
        else
        {
            fprintf(file, "%s\n", line);
        }
        free(copy);
    }
    if (!found)
    {
        fprintf(file, "[%s]\n", section);
    }
    if (!done)
    {
        fprintf(file, "%s=%s\n", key, value);
    }
    free(text);
    return fclose(file) == 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *defaultValue, char *returnValue, int size, const char *filePath)
{
    char *text = load(filePath), *line, *next, *name, *value;
    const char *result = defaultValue;
    int kind, in_section = 0, length;
    for (line = text; line && *line && result == defaultValue; line = next)
    {
        next = next_line(line);
        kind = parse(line, &name, &value);
        if (kind == SECTION)
        {
            in_section = strcasecmp(name, section) == 0;
        }
        else if (kind == KEY && in_section && strcasecmp(name, key) == 0)
        {
            result = value;
        }
    }
    length = strlen(result) < (size_t)size ? (int)strlen(result) : size - 1;
    memcpy(returnValue, result, length);
    returnValue[length] = '\0';
    free(text);
    return length;
}
