function ready() { return true; }
