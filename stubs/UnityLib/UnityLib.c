/* Stand-in for the native print plug-in (a printer driver, not rebuilt here). It takes the page
 * image that AppUI hands to Printing.doPrint, writes it as a binary PPM file
 * print_page_<pageNum>.ppm in the current folder, and says so on stdout. */
#include <stdio.h>

void doPrintImage(int pageNum, float *imageColors, int imageBytesCount, int imageWidth, int imageHeight)
{
    /* imageColors holds imageBytesCount colours of four floats (r, g, b, a), the bottom row first. */
    char path[64];
    snprintf(path, sizeof path, "print_page_%d.ppm", pageNum);
    FILE *file = fopen(path, "wb");
    if (file == NULL) {
        perror(path);
        return;
    }
    fprintf(file, "P6\n%d %d\n255\n", imageWidth, imageHeight);
    for (int y = imageHeight - 1; y >= 0; y--) {
        for (int x = 0; x < imageWidth; x++) {
            int i = x + y * imageWidth;
            for (int c = 0; c < 3; c++) {
                float v = i < imageBytesCount ? imageColors[4 * i + c] : 0.0f;
                fputc((int)((v < 0 ? 0 : v > 1 ? 1 : v) * 255.0f + 0.5f), file);
            }
        }
    }
    fclose(file);
    printf("printed page %d: %dx%d\n", pageNum, imageWidth, imageHeight);
    fflush(stdout);
}
