/*
 * Stand-in for the native ICTCLAS2011 Chinese word segmenter, which cannot be had here.
 * Built into libICTCLAS2011.so next to the library, where Mono finds it for the DllImport
 * name "ICTCLAS2011.dll". It exports only the functions the library calls and segments plainly:
 * the longest imported user word that matches, else one CJK character a word; runs of ASCII
 * letters or digits are one word, other ASCII marks one word each, blanks separate. Text is
 * UTF-8; the words of a result are separated by single spaces.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_WORDS 4096
#define MAX_WORD 64

static char user_words[MAX_WORDS][MAX_WORD];
static int user_count;

static int is_alnum(unsigned char c)
{
    return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
}

static int char_len(unsigned char c)
{
    if (c < 0x80) return 1;
    if ((c & 0xE0) == 0xC0) return 2;
    if ((c & 0xF0) == 0xE0) return 3;
    if ((c & 0xF8) == 0xF0) return 4;
    return 1;
}

/* Writes the words of text into out, separated by spaces; returns the length written. */
static int segment(const char *text, char *out)
{
    const unsigned char *p = (const unsigned char *)text;
    int n = 0;
    while (*p) {
        int len;
        if (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n') { p++; continue; }
        if (is_alnum(*p)) {
            len = 0;
            while (is_alnum(p[len])) len++;
        } else if (*p < 0x80) {
            len = 1;
        } else {
            int i;
            len = char_len(*p);
            for (i = 0; i < user_count; i++) {
                int l = (int)strlen(user_words[i]);
                if (l > len && strncmp((const char *)p, user_words[i], l) == 0) len = l;
            }
        }
        if (n > 0) out[n++] = ' ';
        memcpy(out + n, p, len);
        n += len;
        p += len;
    }
    out[n] = 0;
    return n;
}

int ICTCLAS_Init(const char *dataDir, int encoding)
{
    (void)dataDir;
    (void)encoding;
    return 1;
}

int ICTCLAS_Exit(void)
{
    user_count = 0;
    return 1;
}

int ICTCLAS_ParagraphProcessE(const char *paragraph, char *result, int posTagged)
{
    (void)posTagged;
    return segment(paragraph, result);
}

/* Reads one word a line; returns the number of words imported. */
int ICTCLAS_ImportUserDict(const char *fileName)
{
    char line[MAX_WORD];
    int count = 0;
    FILE *f = fopen(fileName, "r");
    if (!f) return 0;
    while (user_count < MAX_WORDS && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!line[0]) continue;
        strcpy(user_words[user_count++], line);
        count++;
    }
    fclose(f);
    return count;
}

static int process_file(const char *src, const char *dest)
{
    FILE *in = fopen(src, "rb"), *out;
    long size;
    char *text, *result;
    if (!in) return 0;
    fseek(in, 0, SEEK_END);
    size = ftell(in);
    fseek(in, 0, SEEK_SET);
    text = malloc(size + 1);
    result = malloc(size * 2 + 1);
    size = (long)fread(text, 1, size, in);
    text[size] = 0;
    fclose(in);
    segment(text, result);
    out = fopen(dest, "wb");
    if (out) {
        fputs(result, out);
        fclose(out);
    }
    free(text);
    free(result);
    return out != NULL;
}

int ICTCLAS_FileProcess(const char *src, const char *dest, int posTagged)
{
    (void)posTagged;
    return process_file(src, dest);
}

int ICTCLAS_FileProcessEx(const char *src, const char *dest)
{
    return process_file(src, dest);
}
